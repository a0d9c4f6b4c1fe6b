/*
 * Shows a "Q to SME" link with a question count and a modal popup that hosts an iframe page.
 * refresh stores the claim, audit stage, job group and view mode in hidden fields, runs the count
 * query, builds the iframe address and hides the popup. Closing the popup goes through hideSMEQA,
 * which reruns the count and rebuilds the address from the hidden-field values that the last
 * refresh stored.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class TFK_uc_SMEQA : System.Web.UI.UserControl
{
    #region Declation
    protected HiddenField hf_UniqueClaimNo;
    protected HiddenField hf_AuditStageNo;
    protected HiddenField hf_JobGroupNo;
    protected HiddenField hf_ViewMode;
    protected telririx.PhoenixSqlDataSource sql_fvAuditorActionSMECount;
    protected ImageButton ibt_QuestionToSME;
    protected LinkButton lbt_QuestionToSME;
    protected Panel pn_AuditorAction;
    protected AjaxControlToolkit.ModalPopupExtender mpe_pn_Response;
    protected HtmlContainerControl iframe_TFK_SMEQA_PopUp;
    protected Button bt_CloseSMEQA;
    protected Panel pn_SMEQA;

    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }
    protected global::System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    #endregion Declation

    /// <summary>
    /// Refresh the selected Unique Claim No, Audit Stage No. Job Type No and count the number of questions to SME
    /// </summary>
    public void refresh(string UniqueClaimNo, string AuditStageNo, string JobTypeNo, string ViewMode)
    {

        // Set Page Variable
        hf_UniqueClaimNo.Value = UniqueClaimNo;
        hf_AuditStageNo.Value = AuditStageNo;
        hf_JobGroupNo.Value = JobTypeNo;
        hf_ViewMode.Value = ViewMode;

        // Job type "20" becomes group "1", and "19", "21" or "22" become group "2". Any other
        // value stays as passed, so "5" stays "5".
        if (JobTypeNo == "20")     //BM Audit
        {
            hf_JobGroupNo.Value = "1";
        }
        else if (JobTypeNo == "19" || JobTypeNo == "21" || JobTypeNo == "22")     //Internal Audit
        {
            hf_JobGroupNo.Value = "2";
        }


        //Count Questions to SME
        DataView dv_AuditorActionSMECount = (System.Data.DataView)sql_fvAuditorActionSMECount.Select(DataSourceSelectArguments.Empty);
        // An empty result shows "Q to SME (0)". Otherwise only the first row's QuestionCount is
        // shown, for example "Q to SME (3)".
        if (dv_AuditorActionSMECount.Count > 0)
            lbt_QuestionToSME.Text = "Q to SME (" + dv_AuditorActionSMECount[0]["QuestionCount"].ToString() + ")";
        else
            lbt_QuestionToSME.Text = "Q to SME (0)";

        // The iframe receives the mapped group number, not the raw job type, along with the other
        // three hidden-field values.
        iframe_TFK_SMEQA_PopUp.Attributes.Add("src", "TFK_SMEQA_PopUp.aspx?UC=" + hf_UniqueClaimNo.Value + "&AS=" + hf_AuditStageNo.Value + "&JGN=" + hf_JobGroupNo.Value + "&VM=" + hf_ViewMode.Value);

        //Hide SMEQA Panel
        mpe_pn_Response.Hide();
    }

    /// <summary>
    /// Recounts before hiding, so the link text matches the data at the moment the popup closes.
    /// </summary>
    public void hideSMEQA()
    {
        GetQACount();
        //Hide SMEQA Panel
        mpe_pn_Response.Hide();
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected void bt_OnCommand(object sender, CommandEventArgs e)
    {
        // Any command name other than "OpenSME" or "CloseSME" leaves the panel visibility
        // unchanged.
        switch (e.CommandName)
        {
            case "OpenSME":
                pn_SMEQA.Visible = true;
                break;
            case "CloseSME":
                pn_SMEQA.Visible = false;
                break;
        }

    }


    protected void bt_CloseSMEQA_OnClick(object sender, EventArgs e)
    {
        hideSMEQA();
    }

    /// <summary>
    /// Repeats refresh's count and iframe steps without remapping, because the hidden group field
    /// already holds the mapped value.
    /// </summary>
    private void GetQACount()
    {
        //Count Questions to SME
        DataView dv_AuditorActionSMECount = (System.Data.DataView)sql_fvAuditorActionSMECount.Select(DataSourceSelectArguments.Empty);
        if (dv_AuditorActionSMECount.Count > 0)
            lbt_QuestionToSME.Text = "Q to SME (" + dv_AuditorActionSMECount[0]["QuestionCount"].ToString() + ")";
        else
            lbt_QuestionToSME.Text = "Q to SME (0)";

        iframe_TFK_SMEQA_PopUp.Attributes.Add("src", "TFK_SMEQA_PopUp.aspx?UC=" + hf_UniqueClaimNo.Value + "&AS=" + hf_AuditStageNo.Value + "&JGN=" + hf_JobGroupNo.Value + "&VM=" + hf_ViewMode.Value);

    }

}

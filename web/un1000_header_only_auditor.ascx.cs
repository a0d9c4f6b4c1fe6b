/*
 * Shows one claim's header. Refresh stores four identifier strings in hidden fields, rebinds the
 * form view, and copies the claim and group numbers into session state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class SAM3_Control_UN1000_Header_Only_Auditor : System.Web.UI.UserControl
{
    protected HiddenField hf_UniqueClaimNo;
    protected HiddenField hf_AuditStageNo;
    protected HiddenField hf_SampleTypeNo;
    protected HiddenField hf_GroupNo;
    protected FormView fv_SingleClaim;

    protected void Page_Load(object sender, EventArgs e)
    {
                
    }

    /// <summary>
    /// Each argument is stored exactly as passed, with no checks on null or empty values.
    /// </summary>
    public void refresh(string uniqueclaimno, string auditstageno, string sampletypeno, string groupno)
    {
        this.hf_UniqueClaimNo.Value = uniqueclaimno;
        this.hf_AuditStageNo.Value = auditstageno;
        this.hf_SampleTypeNo.Value = sampletypeno;
        this.hf_GroupNo.Value = groupno;

        /// rebind formview

        fv_SingleClaim.DataBind();
        

        // Only the claim and group numbers go into session; the stage and sample type stay in this
        // control's hidden fields.
        Session["UniqueClaimNo"] = uniqueclaimno;
        Session["GroupNo"] = groupno;

    }
}

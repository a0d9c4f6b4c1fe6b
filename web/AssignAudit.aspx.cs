/*
 * An ASP.NET Web Forms page that searches claims and saves an auditor for a chosen claim. On first
 * load it restores the sample type and month selections from cookies. A search writes those
 * selections back to cookies and rebinds the claim grid, whose data source reports a result cap
 * through @ReturnMessage. Selecting a row stores the claim and group in hidden fields and session,
 * switches both MultiViews, refreshes the header control and opens the auditor DetailsView for
 * editing. The update button then saves the chosen auditor, except when the list still shows "-1".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Data.SqlClient;

public class AssignAudit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ScriptManager sm_AA2002;
    protected Label lbl_MenuTitle;
    protected Panel pn_MenuTitle;
    protected telririx.PhoenixSqlDataSource sql_ddMonth;
    protected telririx.CodeListDropDown cldd_SampleType;
    protected DropDownList dd_Month;
    protected Label lbl_ClaimID;
    protected TextBox tb_ClaimID;
    protected Button bt_Search;
    protected Panel pn_SearchBox;
    protected telririx.PhoenixSqlDataSource sql_gvClaimList;
    protected Label lbl_MoreThan100;
    protected GridView gv_ClaimList;
    protected View mvv_ClaimList;
    protected SAM3_Control_UN1000_Header_Only_Auditor uc_UNHeader;
    protected View mvv_UNHeader;
    protected MultiView mv_Header;
    protected telririx.PhoenixSqlDataSource sql_dvUpdateAuditor;
    protected TextBox tb_Transaction;
    protected Label lbl_UpdateAuditor;
    protected Button bt_UpdateAuditor;
    protected DetailsView dv_UpdateAuditor;
    protected Panel pn_UpdateAuditor;
    protected View mvv_DetailClaim;
    protected MultiView mv_UpdateClaims;
    protected Label lbl_ErrorMessage;
    protected Panel pn_ErrorMessage;
    protected HiddenField hf_GroupNo;
    protected HiddenField hf_AuditorNo;
    protected HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected HttpApplication ApplicationInstance { get { return this.Context.ApplicationInstance; } }

#region SELECT METHODS

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // A missing MenuTitle parameter makes ToString throw; the catch then puts the literal
            // "MenuTitle" into the error label.
            try { lbl_MenuTitle.Text = HttpUtility.HtmlEncode(Request.QueryString["MenuTitle"].ToString()); }
            catch (Exception Ex) { lbl_ErrorMessage.Text = "MenuTitle"; }

            // A missing cookie makes the indexer return null, so reading Value throws. The empty
            // catch swallows that and any non-numeric value, leaving the default selection.
            try { if (Request.Cookies["FindAClaim_SampleType"].Value != null) { cldd_SampleType.SelectedIndex = Convert.ToInt32(Request.Cookies["FindAClaim_SampleType"].Value); } }
            catch { }
            try { if (Request.Cookies["FindAClaim_ReportMonth"].Value != null) { dd_Month.SelectedIndex = Convert.ToInt32(Request.Cookies["FindAClaim_ReportMonth"].Value); } }
            catch { }
        }
    }

    protected void gvSearched_Reset(object sender, EventArgs e)
    {   
        // The cookies hold selected indices, not values, and last three days; Page_Load reads them
        // back on the next first visit.
        HttpCookie cookieSampleType = new HttpCookie("FindAClaim_SampleType");
        cookieSampleType.Value = cldd_SampleType.SelectedIndex.ToString();
        cookieSampleType.Expires = DateTime.Now.AddDays(3);
        Response.Cookies.Add(cookieSampleType);
        HttpCookie cookieReportMonth = new HttpCookie("FindAClaim_ReportMonth");
        cookieReportMonth.Value = dd_Month.SelectedIndex.ToString();
        cookieReportMonth.Expires = DateTime.Now.AddDays(3);
        Response.Cookies.Add(cookieReportMonth);
        
        try 
        {
            // Returning to view 0 hides the detail view of any earlier selection before the grid
            // is rebound from the first page with no row selected.
            mv_UpdateClaims.ActiveViewIndex = 0;
            gv_ClaimList.DataBind();
            gv_ClaimList.SelectedIndex = -1;
            gv_ClaimList.PageIndex = 0;
        }
        catch (Exception Ex) { lbl_ErrorMessage.Text = "gvSearched_Reset:" + Ex.Message; }
    }

    protected void sqlgvClaimList_OnSelected(object sender, SqlDataSourceStatusEventArgs e)
    {
        // A "100" in the output parameter marks a search cut off by the cap. Any other value sets
        // the label to a single space.
        if (e.Command.Parameters["@ReturnMessage"].Value.ToString() == "100")
        { lbl_MoreThan100.Text = "Refine the search criteria. Your search returned more than 100 results."; }
        else { lbl_MoreThan100.Text = " "; }
        // Column 6 is made visible after every select.
        gv_ClaimList.Columns[6].Visible = true;
    }

    protected void gvClaimList_OnDataBound(object sender, EventArgs e)
    {
        //Setup the PopUp Windows
        foreach (GridViewRow gvr in gv_ClaimList.Rows)
        {
            // Each claim link runs the client-side ShowClaimAuditInfo with the row's data key, and
            // "return false" cancels the postback. A failure on one row records its message and
            // the loop carries on.
            try { ((LinkButton)gvr.FindControl("lbt_ClaimID")).OnClientClick = "ShowClaimAuditInfo('" + gv_ClaimList.DataKeys[gvr.RowIndex].Value.ToString() + "'); return false;"; }
            catch (Exception Ex) { lbl_ErrorMessage.Text = "gvClaimList_OnDataBound:" + Ex.Message; }
        }
    }
#endregion

    protected void gvClaimList_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedValue is the first data key; GroupNo is read from the named key of the same row.
        string UniqueClaimNo = gv_ClaimList.SelectedValue.ToString();
        string GroupNo = gv_ClaimList.SelectedDataKey["GroupNo"].ToString();
        hf_GroupNo.Value = gv_ClaimList.SelectedDataKey["GroupNo"].ToString();
       
        // The auditor list is rebound only when the DetailsView's current template contains it.
        if (dv_UpdateAuditor.FindControl("cldd_AuditorList") != null)
        {
            ((DropDownList)dv_UpdateAuditor.FindControl("cldd_AuditorList")).DataBind();
        }

        // The claim and group are kept in session so they are available on later requests.
        Session["UniqueClaimNo"] = UniqueClaimNo;
        Session["GroupNo"] = GroupNo;
        mv_UpdateClaims.ActiveViewIndex = 1;
        mv_Header.ActiveViewIndex = 0;
        // The header control gets the claim, the literal "-1", the current sample type value and
        // the group.
        uc_UNHeader.refresh(UniqueClaimNo, "-1", cldd_SampleType.SelectedValue, GroupNo); 
        
        pn_UpdateAuditor.Visible = true;
        // Edit mode exposes the auditor dropdown; selecting a row is what re-enables the update
        // button.
        dv_UpdateAuditor.ChangeMode(DetailsViewMode.Edit);
        bt_UpdateAuditor.Enabled = true;
    }

//================For Update Panel================
    protected void dv_UpdateAuditor_OnDataBound(object sender, EventArgs e)
    {
    	dv_UpdateAuditor.Visible = true;
    }

    protected void bt_OnCommand(object sender, CommandEventArgs e)
    {
        if (e.CommandName == "UpdateAuditor")
        {
            gv_ClaimList.SelectedValue.ToString();
            hf_GroupNo.Value = gv_ClaimList.SelectedDataKey["GroupNo"].ToString();
        
            DropDownList d = (DropDownList)dv_UpdateAuditor.FindControl("cldd_AuditorList");

            // The hidden field is set before the check, so it also receives "-1".
            hf_AuditorNo.Value = d.SelectedItem.Value;

            // "-1" counts as no auditor chosen: an asterisk warning is shown and no update runs.
            if (d.SelectedItem.Value == "-1")
            {
                Label lbl_Warning = (Label)dv_UpdateAuditor.FindControl("lbl_Warning");
                lbl_Warning.Visible = true;
                lbl_Warning.Text = "*";
                return;
            }
            else
            {
                // UpdateItem(true) validates first. Switching to read-only and disabling the
                // button means a row must be selected again before another update.
                dv_UpdateAuditor.UpdateItem(true);
                dv_UpdateAuditor.ChangeMode(DetailsViewMode.ReadOnly);
                bt_UpdateAuditor.Enabled = false;
            }
        }
    }
}

/*
 * Code-behind for the example page, which shows the library's controls and helpers working on
 * stored procedures. On first load it passes the UC, AS, JT and VM query values to the SME
 * control. It also binds each grid, details view, dropdown and list box to its procedure. Button
 * handlers each call one helper and report the outcome in a label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// The control library's example page: each control and helper on data in the database.
/// </summary>
public class Example : p10_BasePage
{
    protected TFK_uc_SMEQA uc_SMEQA;
    protected telririx.LabelConvert lblc_Note;
    protected telririx.PhoenixGridView gv_Summary;
    protected telririx.PhoenixDetailsView dv_Auditor;
    protected DropDownList dd_Codes;
    protected ListBox lb_Numbers;
    protected Label lbl_SqlError;
    protected Label lbl_Dates;
    protected Panel pn_Export;
    protected GridView gv_Figures;
    protected GridView gv_Paged;
    protected TextBox tb_Find;
    protected Label lbl_Find;
    protected TextBox tb_MailFrom;
    protected TextBox tb_MailUserNo;
    protected Label lbl_Mail;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Passes the raw query values; the label and popup link the control builds from them
            // are what SmeTests checks.
            uc_SMEQA.refresh(Request.QueryString["UC"], Request.QueryString["AS"], Request.QueryString["JT"], Request.QueryString["VM"]);
            lblc_Note.Text = "Labels keep line breaks:\nthis is the second line.";
            PhoenixUtils.sub_GridView(gv_Summary, "example_AuditorSummary");
            PhoenixUtils.sub_DetailView(dv_Auditor, "example_AuditorDetail", new[] { "UserNo" }, new[] { "1" });
            PhoenixUtils.sub_DropDownWithCode(dd_Codes, "example_CodeList", new[] { "Category" }, new[] { "Platform" });
            PhoenixUtils.sub_ListBoxWithNumber(lb_Numbers, "example_P10List", new[] { "Category" }, new[] { "Priority" });
            PhoenixUtils.sub_GridView(gv_Figures, "example_ClaimFigures");
        }
    }

    /// <summary>The exports render a panel holding a grid outside the form.</summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    protected void ValidateDate(object source, ServerValidateEventArgs args)
    {
        PhoenixUtils.ValidateDate(source, args);
    }

    protected void ValidateDateTime(object source, ServerValidateEventArgs args)
    {
        PhoenixUtils.ValidateDateTime(source, args);
    }

    protected void bt_CheckDates_Click(object sender, EventArgs e)
    {
        // IsValid combines every validator on the page, including any that call the two handlers
        // above.
        lbl_Dates.Text = IsValid ? "Dates accepted." : "Dates refused.";
    }

    protected void bt_SqlError_Click(object sender, EventArgs e)
    {
        try
        {
            // Only PhoenixSqlException is caught here. The label shows its message followed by the
            // inner exception's message, encoded for HTML.
            PhoenixUtils.sub_StoredProcedure_Scalar("example_AuditorDetail", new[] { "UserNo", "Bogus" }, new[] { "1", "x" });
        }
        catch (telririx.PhoenixSqlException ex)
        {
            lbl_SqlError.Text = HttpUtility.HtmlEncode(ex.Message + ex.InnerException.Message);
        }
    }

    protected void bt_CountTotal_Click(object sender, EventArgs e)
    {
        UtilsForGridview.CountTotal(gv_Figures);
    }

    protected void bt_GridToExcel_Click(object sender, EventArgs e)
    {
        PhoenixUtils.exportToExcel(gv_Figures, "ClaimFigures");
    }

    protected void bt_PageToExcel_Click(object sender, EventArgs e)
    {
        UtilsForPages.PageToExcel(pn_Export, "ClaimFigures");
    }

    protected void bt_PageToWord_Click(object sender, EventArgs e)
    {
        UtilsForPages.PageToWordwithLandscape(pn_Export, "ClaimFigures");
    }

    protected void bt_Find_Click(object sender, EventArgs e)
    {
        ModulesForGridview finder = new ModulesForGridview();
        // The finder sets NewPageIndex and NewRowIndex for the row whose lbt_Claim matches the
        // text. -1 means no match.
        finder.GetNewIndexofSelectedRow(gv_Paged, tb_Find.Text, "lbt_Claim");
        if (finder.NewPageIndex == -1)
        {
            // Clearing the selection keeps an earlier find from staying highlighted.
            gv_Paged.SelectedIndex = -1;
            lbl_Find.Text = "Not found.";
            return;
        }
        // Page and selection are set before DataBind so the found row shows selected on its page.
        // The label counts from 1, e.g. indexes 2 and 0 read "Page 3, row 1."
        gv_Paged.PageIndex = finder.NewPageIndex;
        gv_Paged.SelectedIndex = finder.NewRowIndex;
        gv_Paged.DataBind();
        lbl_Find.Text = "Page " + (finder.NewPageIndex + 1) + ", row " + (finder.NewRowIndex + 1) + ".";
    }

    protected void bt_SendMail_Click(object sender, EventArgs e)
    {
        try
        {
            // Any failure from the mail helper is shown in the label instead of being raised.
            UtilForMail.SendMail(tb_MailFrom.Text, tb_MailUserNo.Text, "SAM3 example", "Hello from the example page.", true);
            lbl_Mail.Text = "Mail sent.";
        }
        catch (Exception ex)
        {
            lbl_Mail.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }
}

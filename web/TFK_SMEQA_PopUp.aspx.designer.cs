#pragma warning disable 1591

/// <summary>
/// TFK_SMEQA_PopUp class.
/// </summary>
/// <remarks>
/// Auto-generated class.
/// </remarks>
public partial class TFK_SMEQA_PopUp {

    /// <summary>
    /// cpe_QAList control.
    /// </summary>
    protected global::AjaxControlToolkit.CollapsiblePanelExtender cpe_QAList;

    /// <summary>
    /// cpe_QADetail control.
    /// </summary>
    protected global::AjaxControlToolkit.CollapsiblePanelExtender cpe_QADetail;

    /// <summary>
    /// pn_AddNewQuestion control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Panel pn_AddNewQuestion;

    /// <summary>
    /// mv_Detail control.
    /// </summary>
    protected global::System.Web.UI.WebControls.MultiView mv_Detail;

    /// <summary>
    /// lb_Team control.
    /// </summary>
    protected global::System.Web.UI.WebControls.ListBox lb_Team;

    /// <summary>
    /// lb_UserName control.
    /// </summary>
    protected global::System.Web.UI.WebControls.ListBox lb_UserName;

    /// <summary>
    /// tb_Title control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox tb_Title;

    /// <summary>
    /// tb_Comments control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox tb_Comments;

    /// <summary>
    /// tb_ReplyTitle control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox tb_ReplyTitle;

    /// <summary>
    /// tb_ReplyComments control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox tb_ReplyComments;

    /// <summary>
    /// sql_SubmitNewQuestion control.
    /// </summary>
    protected global::telririx.PhoenixSqlDataSource sql_SubmitNewQuestion;

    /// <summary>
    /// sql_ReplayQuestion control.
    /// </summary>
    protected global::telririx.PhoenixSqlDataSource sql_ReplayQuestion;

    /// <summary>
    /// sql_FileUpload control.
    /// </summary>
    protected global::telririx.PhoenixSqlDataSource sql_FileUpload;

    /// <summary>
    /// gv_QAList control.
    /// </summary>
    protected global::System.Web.UI.WebControls.GridView gv_QAList;
}
#pragma warning restore 1591

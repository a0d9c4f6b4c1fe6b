#pragma warning disable 1591

/// <summary>
/// CM1002 class.
/// </summary>
/// <remarks>
/// Auto-generated class.
/// </remarks>
public partial class CM1002 {

    /// <summary>
    /// Head1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    /// <summary>
    /// tv_Menu control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TreeView tv_Menu;

    /// <summary>
    /// form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
#pragma warning restore 1591

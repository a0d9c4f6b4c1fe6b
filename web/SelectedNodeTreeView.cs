using System;

namespace SAM3
{
    /// <summary>
    /// A TreeView that raises SelectedNodeChanged only when a node is selected, as on .NET. Mono's
    /// TreeView raises it again when a handler clears the selection (CM1002 does), with no node.
    /// </summary>
    public class SelectedNodeTreeView : System.Web.UI.WebControls.TreeView
    {
        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            if (SelectedNode != null) base.OnSelectedNodeChanged(e);
        }
    }
}

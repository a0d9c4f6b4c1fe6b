using System;
using System.Web.UI.WebControls;

namespace SAM3
{
    /// <summary>
    /// A GridView that, as on .NET, clears its pending binding before it selects, ignores the data
    /// source's change notices raised by that select and never binds again from inside it. Mono's
    /// GridView otherwise binds again from inside its own binding when it was never bound before
    /// (hidden until the first search), and the outer binding then reads its data keys from the
    /// inner result.
    /// </summary>
    public class SingleBindGridView : GridView
    {
        private bool selecting;

        protected override void PerformSelect()
        {
            RequiresDataBinding = false;
            selecting = true;
            try { base.PerformSelect(); }
            finally { selecting = false; }
        }

        protected override void EnsureDataBound()
        {
            if (!selecting) base.EnsureDataBound();
        }

        protected override void OnDataSourceViewChanged(object sender, EventArgs e)
        {
            if (!selecting) base.OnDataSourceViewChanged(sender, e);
        }
    }
}

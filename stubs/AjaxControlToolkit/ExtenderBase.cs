// Stand-in for the AjaxControlToolkit package, which is not served here: what both extenders share.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public abstract class ExtenderBase : Control
    {
        public string TargetControlID { get; set; }

        /// <summary>The client id of a control beside this one, or null when there is none.</summary>
        protected string ClientIdOf(string id)
        {
            Control c = string.IsNullOrEmpty(id) ? null : NamingContainer.FindControl(id);
            return c == null ? null : c.ClientID;
        }
    }
}

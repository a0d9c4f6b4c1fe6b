// Stand-in for the AjaxControlToolkit package, which is not served here: only the members that
// the site's code and markup use. The target panel is rendered collapsed or expanded, and a click
// on the collapse/expand control toggles it in the browser.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class CollapsiblePanelExtender : ExtenderBase
    {
        public string CollapseControlID { get; set; }
        public string ExpandControlID { get; set; }

        public bool Collapsed
        {
            get { return (bool)(ViewState["Collapsed"] ?? false); }
            set { ViewState["Collapsed"] = value; ViewState["ClientState"] = null; }
        }

        /// <summary>"true" when the panel is collapsed in the browser, "false" when expanded.</summary>
        public string ClientState
        {
            get { return (string)ViewState["ClientState"] ?? Collapsed.ToString().ToLower(); }
            set { ViewState["ClientState"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string target = ClientIdOf(TargetControlID);
            if (target == null) return;
            writer.Write("<script>(function(){var p=document.getElementById('" + target + "');if(!p)return;" +
                "p.style.display='" + (ClientState == "true" ? "none" : "") + "';" +
                "['" + ClientIdOf(CollapseControlID) + "','" + ClientIdOf(ExpandControlID) + "'].forEach(function(id){" +
                "var c=document.getElementById(id);if(c)c.onclick=function(){p.style.display=p.style.display=='none'?'':'none';return false;};});})();</script>");
        }
    }
}

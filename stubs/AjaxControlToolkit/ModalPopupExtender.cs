// Stand-in for the AjaxControlToolkit package, which is not served here: only the members that
// the site's code and markup use. A click on the target control shows the popup panel as a modal
// box; Hide() keeps it hidden on the next render.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : ExtenderBase
    {
        public string PopupControlID { get; set; }
        public string BackgroundCssClass { get; set; }

        private bool Shown
        {
            get { return (bool)(ViewState["Shown"] ?? false); }
            set { ViewState["Shown"] = value; }
        }

        public void Hide() { Shown = false; }

        protected override void Render(HtmlTextWriter writer)
        {
            string popup = ClientIdOf(PopupControlID);
            if (popup == null) return;
            writer.Write("<script>(function(){var p=document.getElementById('" + popup + "');if(!p)return;" +
                "p.style.position='fixed';p.style.left='5%';p.style.top='5%';p.style.zIndex='1000';" +
                "p.style.display='" + (Shown ? "block" : "none") + "';" +
                "var t=document.getElementById('" + ClientIdOf(TargetControlID) + "');" +
                "if(t)t.onclick=function(){p.style.display='block';return false;};})();</script>");
        }
    }
}

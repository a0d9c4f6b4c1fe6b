/*
 * A Button that builds its client click script in OnInit. The script disables the button,
 * optionally wrapped in a confirm prompt and, outside that, in client validation of its
 * ValidationGroup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace telririx
{
    [ToolboxData("<{0}:PhoenixButton runat=server></{0}:PhoenixButton>")]
    public class PhoenixButton : Button
    {
        public string ConfirmMessage { get; set; }
        public bool ConfirmValidation { get; set; }
        protected override void OnInit(EventArgs e)
        {
            // Script postback still posts after the button disables itself.
            this.UseSubmitBehavior = false;
            this.OnClientClick = "this.disabled = true;";        
            

            // Both properties are read here in OnInit, so values set later from page code do not
            // change the script.
            if ((ConfirmMessage != null) && (ConfirmMessage != ""))
            {
                this.OnClientClick = "if(confirm('" + HttpUtility.JavaScriptStringEncode(ConfirmMessage) + "')){" + this.OnClientClick + "}else{return false}";
            }

            //no point running this if there is no validation group pass
            if (this.ConfirmValidation == true && this.ValidationGroup != "")
            {
                this.OnClientClick = "if(Page_ClientValidate('" + this.ValidationGroup + "')){" + this.OnClientClick + "}else{Page_BlockSubmit = false;return false}";
            }

            base.OnInit(e);
        }
    }
}

/*
 * Base page whose every load makes the browser open p10_Timeout.aspx five seconds before the
 * session expires. A 20-minute Session.Timeout gives a refresh after 1195 seconds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class p10_BasePage : System.Web.UI.Page
{
    protected override void OnLoad(EventArgs e)
    {
        Response.AddHeader("Refresh", Convert.ToString((Session.Timeout * 60) - 5) + ";URL=p10_Timeout.aspx");
        base.OnLoad(e);
    }
}

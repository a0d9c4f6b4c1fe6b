/*
 * A Label whose text turns each "\n" into "<br>" both as it is stored in view state and again as
 * it is read, so line breaks show in the rendered HTML; an unset text reads as an empty string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace telririx
{
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:Label runat=server></{0}:Label>")]

    public class LabelConvert : Label
    {

        [Category("Data"), DefaultValue(""), Bindable(true)]
        public override string Text
        {
            get
            {
                //convert \n to <br>
                string strText = (string)ViewState["Text"];
                if (strText != null)
                {
                    return strText.Replace("\n", "<br>");
                }
                else
                {
                    return String.Empty;
                }
            }

            set
            {
                // Example: "a\r\nb" is stored as "a\r<br>b".
                ViewState["Text"] = value == null ? null : value.Replace("\n", "<br>");
            }

        }

    }
}

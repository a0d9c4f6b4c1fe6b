/*
 * A BoundField that only adds four flags and a header tooltip text as settable properties, without
 * overriding any of the field's behavior here.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace telririx
{
    [ToolboxData("<{0}:PhoenixBoundField runat=server></{0}:PhoenixBoundField>")]

    public class PhoenixBoundField : BoundField
    {
        /// <summary>
        /// DefaultValue is only a designer hint: each flag starts false and HeaderToolTip starts
        /// null.
        /// </summary>
        [Bindable(true)]
        [DefaultValue("False")]
        public bool CalculateFooter { get; set;}

        [Bindable(true)]
        [DefaultValue("False")]
        public bool CalculateFooterAverage { get; set; }

        [Bindable(true)]
        [DefaultValue("False")]
        public string HeaderToolTip { get; set; }

        [Bindable(true)]
        [DefaultValue("False")]
        public bool HideIfZero { get; set; }

        [Bindable(true)]
        [DefaultValue("False")]
        public bool IsEscalations { get; set; }
    }
}

/*
 * A ButtonField with five extra bindable settings, which this class only stores.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace telririx
{
    [ToolboxData("<{0}:PhoenixButtonField runat=server></{0}:PhoenixButtonField>")]
    public class PhoenixButtonField : ButtonField
    {
        /// <summary>
        /// DefaultValue is only designer metadata, so these auto-properties still start at false or
        /// null.
        /// </summary>
        [DefaultValue("False")]
        [Bindable(true)]
        public bool CalculateFooter { get; set; }

        [DefaultValue("False")]
        [Bindable(true)]
        public bool CalculateFooterAverage { get; set; }

        [DefaultValue("False")]
        [Bindable(true)]
        public string HeaderToolTip { get; set; }

        [DefaultValue("False")]
        [Bindable(true)]
        public bool HideIfZero { get; set; }

        [DefaultValue("False")]
        [Bindable(true)]
        public bool IsEscalations { get; set; }
    }
}

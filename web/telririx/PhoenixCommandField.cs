using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace telririx
{
    /// <summary>
    /// Change command field button to disable after click
    /// </summary>
    [ToolboxData("<{0}:PhoenixCommandField runat=server></{0}:PhoenixCommandField>")]
    public class PhoenixCommandField : CommandField
    {
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            // The base call creates the buttons, so it must run before the loop.
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            foreach (Control c in cell.Controls)
            {
                Button imgbtn = c as Button;
                if (imgbtn != null)
                {
                    // setTimeout defers the disabling until the click has been submitted, because
                    // disabled inputs are not posted. It disables every input in the button's
                    // parent element.
                    imgbtn.OnClientClick = "setTimeout(()=>{[...this.parentElement.children].map(input => input.disabled = true)})";

                    //only if validate group have text and Command is Update or Insert(if Add) -- other are cancel and delete
                    if (this.ValidationGroup !="")
                    {
                        // Only Update and Insert validate first. If validation fails, the click is
                        // cancelled and the buttons stay enabled.
                        if(imgbtn.CommandName == "Update" || imgbtn.CommandName == "Insert")
                            imgbtn.OnClientClick = "if(Page_ClientValidate('" + this.ValidationGroup + "')){" + imgbtn.OnClientClick + "}else{Page_BlockSubmit = false;return false}";
                    }
                }
            }
        }
    }
}

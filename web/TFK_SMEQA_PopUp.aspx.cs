/*
 * Runs a question-and-answer pop-up page. On first load it reads JGN, AS and VM from the query
 * string, and it shows the add-question panel only when AS is 1, 2 or 4 and VM is not "View".
 * Button commands switch mv_Detail between the list (view 0), a new question (view 1) and a reply
 * (view 2). The submit commands insert through a data source, rebind gv_QAList and reset the page
 * through Panel_Control. Selecting a row in the file grid streams the stored file back as a
 * download.
 */
using System;  
using System.Data;  
using System.Linq;  
using System.Web;  
using System.Web.Security;  
using System.Web.UI;  
using System.Web.UI.HtmlControls;  
using System.Web.UI.WebControls;  
using telririx;

public partial class TFK_SMEQA_PopUp : System.Web.UI.Page  
{  
    #region Object PageLoad
    protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected new HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            cpe_QAList.Collapsed = false;  
            cpe_QADetail.Collapsed = false;
            string JGN = Request.QueryString["JGN"].ToString();
            string AS = Request.QueryString["AS"].ToString();
            string VM = Request.QueryString["VM"].ToString();
            // For example, AS "2" with VM "Edit" shows the panel, while AS "3" or VM "View" leaves
            // it as the markup sets it.
            if ((AS == "1" || AS == "2" || AS == "4") && VM != "View")
            {
                pn_AddNewQuestion.Visible = true;
            }
        }
    }
    #endregion Object PageLoad  
    #region Buttton OnCommand
    protected void bt_OnCommand(object sender, CommandEventArgs e)
    {  
        switch (e.CommandName)  
        {  
            case "SMEQA_New":
                // Sets the collapsed state on the client: "true" collapses the list and "false"
                // opens the detail area.
                cpe_QAList.ClientState = "true";  
                cpe_QADetail.ClientState = "false";
                mv_Detail.ActiveViewIndex = 1;

                lb_Team.DataBind();
                // Clears the team choice after rebinding, so no earlier selection carries into a
                // new question.
                lb_Team.SelectedIndex = -1;
                lb_UserName.DataBind();
                tb_Title.Text = "";
                tb_Comments.Text = "";
                break;  
            case "Submit_NewQuestion":
                sql_SubmitNewQuestion.Insert();
                gv_QAList.DataBind();
                Panel_Control("Cancel");
                break;  
            case "Cancel":
                Panel_Control("Cancel");
                break;  
            case "SMEQA_Reply":
                cpe_QAList.ClientState = "true";
                cpe_QADetail.ClientState = "false";
                mv_Detail.ActiveViewIndex = 2;

                // SelectedDataKey needs a selected grid row; the reply starts with that question's
                // title.
                tb_ReplyTitle.Text = gv_QAList.SelectedDataKey["Title"].ToString();
                tb_ReplyComments.Text = "";
                break;  
            case "Submit_Reply":
                sql_ReplayQuestion.Insert();
                gv_QAList.DataBind();
                Panel_Control("Cancel");
                break;  
            case "Close":
                Panel_Control("Cancel");
                // The emitted script clicks the parent page's close button; id$= matches any id
                // ending in bt_CloseSMEQA, whatever container prefix it has.
                Response.Write("<script> parent.document.querySelector('[id$=bt_CloseSMEQA]').click(); </script>");  
                break;  

        }  
    }  
    #endregion Buttton OnCommand  
    #region Collapse Panel Control  
    /// <summary>
    /// Does nothing for any mode other than "Cancel".
    /// </summary>
    private void Panel_Control( string mode)  
    {  
        if (mode == "Cancel")  
        {  
            cpe_QADetail.Collapsed = false;  
            cpe_QADetail.Collapsed = false;  
            cpe_QAList.ClientState = "false";  
            cpe_QADetail.ClientState = "false";  
            mv_Detail.ActiveViewIndex = 0;
            // Clears the grid selection, so the next reply needs a fresh row choice.
            gv_QAList.SelectedIndex = -1;
        }
    }  
    #endregion Panel Controll  
    #region "File Method"
    protected void gvFilelist_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the first row of the result is used; the content type below is fixed to a Word
        // document whatever the file name is.
        DataView view = (DataView)sql_FileUpload.Select(DataSourceSelectArguments.Empty);
        byte[] content = (byte[])view[0]["FileContent"];
        Response.Clear();
        Response.AddHeader("Content-Disposition", "attachment;filename=" + view[0]["FileName"].ToString());
        Response.ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        this.Context.Response.BinaryWrite(content);
        // Ends the response so no page markup follows the file bytes.
        Response.End();
    }
    #endregion "File Method"

    protected void bt_ClosePopUp_Click(object sender, EventArgs e)
    {
        // Sends the same close script as the "Close" command, but leaves the panels and views as
        // they are.
        Response.Write("<script> parent.document.querySelector('[id$=bt_CloseSMEQA]').click(); </script>");
    }
}  

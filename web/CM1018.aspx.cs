#pragma warning disable 1591

using System;
using System.Web.UI.WebControls;

namespace ASP {
    
    
    /// <summary>
    /// CM1018
    ///</summary>
    public partial class CM1018 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Head1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// lbl_MenuTitle control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl_MenuTitle;
        
        /// <summary>
        /// pn_MenuTitle control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel pn_MenuTitle;
        
        /// <summary>
        /// SM_Report control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.ScriptManager SM_Report;
        
        /// <summary>
        /// sql_ddMonth control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::telririx.PhoenixSqlDataSource sql_ddMonth;
        
        /// <summary>
        /// dd_Month control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList dd_Month;
        
        /// <summary>
        /// cldd_PlatformNo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::telririx.CodeListDropDown cldd_PlatformNo;
        
        /// <summary>
        /// bt_Search control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button bt_Search;
        
        /// <summary>
        /// sql_gvTransferLocation control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::telririx.PhoenixSqlDataSource sql_gvTransferLocation;
        
        /// <summary>
        /// gv_TransferLocation control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.GridView gv_TransferLocation;
        
        /// <summary>
        /// Panel1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel1;
        
        /// <summary>
        /// sql_gvBuddyGroup control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::telririx.PhoenixSqlDataSource sql_gvBuddyGroup;
        
        /// <summary>
        /// ddl_BuddyGroup control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList ddl_BuddyGroup;
        
        /// <summary>
        /// Panel2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel2;
        
        /// <summary>
        /// lbl_TrasnferByLocationTitle control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl_TrasnferByLocationTitle;
        
        /// <summary>
        /// sql_gvBuddyGroupMembers control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::telririx.PhoenixSqlDataSource sql_gvBuddyGroupMembers;
        
        /// <summary>
        /// gv_BuddyGroupMember control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.GridView gv_BuddyGroupMember;
        
        /// <summary>
        /// bt_Transfer control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button bt_Transfer;
        
        /// <summary>
        /// pn_Action control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel pn_Action;
        
        /// <summary>
        /// Panel3 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel3;
        
        /// <summary>
        /// lbl_Result control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl_Result;
        
        /// <summary>
        /// Panel4 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel4;
        
        /// <summary>
        /// lbl_ErrorMessage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl_ErrorMessage;
        
        /// <summary>
        /// pn_ErrorMessage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel pn_ErrorMessage;
        
        /// <summary>
        /// form1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Profile property.
        /// </summary>
        new protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        new protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            // The title comes from the query string, so it is HTML-encoded before it is shown. A
            // missing parameter gives null, which leaves the label empty.
            lbl_MenuTitle.Text = Server.HtmlEncode(Request.QueryString["MenuTitle"]);
        }
        
        protected void gv_TransferLocation_RowCommand(object sender, GridViewCommandEventArgs e) {
            // CommandArgument carries the row index of the clicked row, and that index is used as
            // the grid's selected index. A non-numeric argument throws here.
            int rowIndex = Convert.ToInt32(e.CommandArgument.ToString());
            gv_TransferLocation.SelectedIndex = rowIndex;
            // SelectedDataKey depends on SelectedIndex, which is set on the line above, so these
            // two lines must stay in this order. "TransferByLocationTitle" must be listed in the
            // grid's DataKeyNames.
            lbl_TrasnferByLocationTitle.Text = gv_TransferLocation.SelectedDataKey["TransferByLocationTitle"].ToString();
            // Clears the old items before binding so that groups from a previously chosen location
            // are not kept.
            ddl_BuddyGroup.Items.Clear();
            ddl_BuddyGroup.DataBind();
            ddl_BuddyGroup.Visible = true;
            // The prompt is inserted after DataBind so it sits at the top and is not wiped out by
            // the binding.
            ddl_BuddyGroup.Items.Insert(0, "-- Select Buddy Group --");
            // Hides the member panel and any old result until a group is picked for the new
            // location.
            Panel3.Visible = false;
            lbl_Result.Visible = false;
        }
        
        /// <summary>
        /// Sends one stored-procedure call per member row whose transfer box has non-blank text;
        /// rows left blank are skipped. Each call returns one scalar, and the scalars are joined
        /// into lbl_Result. Example: results "A" and "B" give " A, B," and then " A, B - Audits
        /// Transfered Successfully". When no call was sent, the result stays empty.
        /// </summary>
        protected void bt_Transfer_Command(object sender, CommandEventArgs e) {
            // Throws if the session has no "SAMUserNo" entry, because ToString is called on the
            // value it returns.
            string userNo = Session["SAMUserNo"].ToString();
            // Needs a selected transfer location row. If none is selected, SelectedDataKey is null
            // and this line throws before any transfer is sent.
            string transferByLocationNo = gv_TransferLocation.SelectedDataKey["TransferByLocationNo"].ToString();
            lbl_Result.Text = "";
            
            if (e.CommandName == "Transfer") {
                foreach (GridViewRow row in gv_BuddyGroupMember.Rows) {
                    // Reads the auditor number from the text of the first cell, so the first
                    // column of the member grid must stay a plain bound field that holds the
                    // auditor number.
                    string auditorNo = row.Cells[0].Text;
                    // The member grid template must contain a TextBox with ID "AuditsTransfer".
                    // Without it, the cast result is null and reading its Text throws.
                    TextBox auditsTransfer = (TextBox)row.FindControl("AuditsTransfer");
                    if (!string.IsNullOrWhiteSpace(auditsTransfer.Text)) {
                        // The names and the values below are matched by position, so both arrays
                        // must keep the same order and length.
                        string[] parameterNames = new string[] {
                            "Transaction",
                            "PlatformNo",
                            "AuditTransfer",
                            "AuditorNo",
                            "UserNo",
                            "GroupNo",
                            "TransferByLocationNo",
                            "ReportMonth"
                        };
                        // Every value is passed as a string, including the audit count typed by
                        // the user. Parsing and range checks are left to the stored procedure.
                        string[] parameterValues = new string[] {
                            "T",
                            cldd_PlatformNo.SelectedValue,
                            auditsTransfer.Text,
                            auditorNo,
                            userNo,
                            ddl_BuddyGroup.SelectedValue,
                            transferByLocationNo,
                            dd_Month.SelectedValue
                        };
                        // Each row is sent as its own call, so a failure partway through leaves
                        // the earlier rows already submitted.
                        string result = PhoenixUtils.sub_StoredProcedure_Scalar("sam3_E2E_Transfer", parameterNames, parameterValues);
                        lbl_Result.Text = lbl_Result.Text + " " + result + ",";
                    }
                }
            }
            
            // Rebinds the location grid so its figures reflect the transfers just made.
            gv_TransferLocation.DataBind();
            // Drops the trailing comma left by the loop. When no row had input, the text stays
            // empty.
            lbl_Result.Text = lbl_Result.Text.TrimEnd(',');
            // The success suffix follows only the results of transfers that ran.
            if (lbl_Result.Text != "")
            {
                lbl_Result.Text += " - Audits Transfered Successfully";
            }
            lbl_Result.Visible = true;
        }
        
        /// <summary>
        /// Binds the members of the chosen group and resets their selection. It also hides any
        /// result left from an earlier transfer.
        /// </summary>
        protected void ddl_BuddyGroup_SelectedIndexChanged(object sender, EventArgs e) {
            gv_BuddyGroupMember.DataBind();
            gv_BuddyGroupMember.SelectedIndex = -1;
            Panel3.Visible = true;
            lbl_Result.Visible = false;
        }
        
        protected void ValidateDate(object source, ServerValidateEventArgs args) {
            PhoenixUtils.ValidateDate(source, args);
        }
        
        /// <summary>
        /// A new search rebinds the locations, clears the selection, and hides the group and member
        /// sections that depended on the old selection.
        /// </summary>
        protected void bt_Search_Command(object sender, CommandEventArgs e) {
            try {
                gv_TransferLocation.DataBind();
                gv_TransferLocation.Visible = true;
                gv_TransferLocation.SelectedIndex = -1;
                ddl_BuddyGroup.Visible = false;
                Panel3.Visible = false;
                lbl_Result.Visible = false;
            } catch (Exception ex) {
                lbl_ErrorMessage.Text = "bt_Search_Command:" + ex.Message;
            }
        }
    }
}

#pragma warning restore 1591

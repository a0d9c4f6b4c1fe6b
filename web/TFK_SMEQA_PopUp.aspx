<%@ Page Language="C#" AutoEventWireup="true" Inherits="TFK_SMEQA_PopUp" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Questions to SME</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="bt_ClosePopUp" runat="server" Text="X" OnClick="bt_ClosePopUp_Click" />
        <telririx:PhoenixSqlDataSource ID="sql_QAList" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT q.QANo, q.Title, CASE WHEN q.ParentQANo IS NULL THEN 'Question' ELSE 'Reply' END AS Kind,
                           q.Comments, u.FullName AS CreatedByName, q.CreatedDate
                           FROM smart.tfk_SMEQA q LEFT JOIN smart.sam_Master_UserList u ON u.UserNo = q.CreatedBy
                           WHERE q.UniqueClaimNo = @UC AND q.AuditStageNo = @AS AND q.JobGroupNo = @JGN
                           ORDER BY COALESCE(q.ParentQANo, q.QANo), q.QANo">
            <SelectParameters>
                <asp:QueryStringParameter Name="UC" QueryStringField="UC" />
                <asp:QueryStringParameter Name="AS" QueryStringField="AS" />
                <asp:QueryStringParameter Name="JGN" QueryStringField="JGN" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <asp:Panel ID="pn_QAListHeader" runat="server"><b>Questions and replies</b></asp:Panel>
        <asp:Panel ID="pn_QAList" runat="server">
            <asp:GridView ID="gv_QAList" runat="server" DataSourceID="sql_QAList" AutoGenerateColumns="false"
                DataKeyNames="QANo,Title" EmptyDataText="No questions yet.">
                <Columns>
                    <asp:CommandField ShowSelectButton="true" />
                    <asp:BoundField DataField="Kind" />
                    <asp:BoundField DataField="Title" HeaderText="Title" />
                    <asp:BoundField DataField="Comments" HeaderText="Comments" />
                    <asp:BoundField DataField="CreatedByName" HeaderText="From" />
                    <asp:BoundField DataField="CreatedDate" HeaderText="Date" />
                </Columns>
            </asp:GridView>
        </asp:Panel>
        <ajaxToolkit:CollapsiblePanelExtender ID="cpe_QAList" runat="server" TargetControlID="pn_QAList"
            CollapseControlID="pn_QAListHeader" ExpandControlID="pn_QAListHeader" />

        <telririx:PhoenixSqlDataSource ID="sql_Team" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT TeamNo, TeamTitle FROM smart.tfk_Team ORDER BY TeamTitle" />
        <telririx:PhoenixSqlDataSource ID="sql_TeamUser" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT u.UserNo, u.FullName FROM smart.tfk_TeamUser t JOIN smart.sam_Master_UserList u ON u.UserNo = t.UserNo
                           WHERE t.TeamNo = @TeamNo ORDER BY u.FullName">
            <SelectParameters><asp:ControlParameter Name="TeamNo" ControlID="lb_Team" PropertyName="SelectedValue" /></SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_SubmitNewQuestion" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            InsertCommand="INSERT INTO smart.tfk_SMEQA (UniqueClaimNo, AuditStageNo, JobGroupNo, Title, Comments, TeamNo, ToUserNo, CreatedBy, CreatedDate)
                           VALUES (@UC, @AS, @JGN, @Title, @Comments, @TeamNo, @ToUserNo, @CreatedBy, getdate())">
            <InsertParameters>
                <asp:QueryStringParameter Name="UC" QueryStringField="UC" />
                <asp:QueryStringParameter Name="AS" QueryStringField="AS" />
                <asp:QueryStringParameter Name="JGN" QueryStringField="JGN" />
                <asp:ControlParameter Name="Title" ControlID="tb_Title" PropertyName="Text" />
                <asp:ControlParameter Name="Comments" ControlID="tb_Comments" PropertyName="Text" />
                <asp:ControlParameter Name="TeamNo" ControlID="lb_Team" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="ToUserNo" ControlID="lb_UserName" PropertyName="SelectedValue" />
                <asp:SessionParameter Name="CreatedBy" SessionField="SAMUserNo" />
            </InsertParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_ReplayQuestion" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            InsertCommand="INSERT INTO smart.tfk_SMEQA (UniqueClaimNo, AuditStageNo, JobGroupNo, ParentQANo, Title, Comments, CreatedBy, CreatedDate)
                           VALUES (@UC, @AS, @JGN, COALESCE((SELECT ParentQANo FROM smart.tfk_SMEQA WHERE QANo = @QANo), @QANo),
                                   @Title, @Comments, @CreatedBy, getdate())">
            <InsertParameters>
                <asp:QueryStringParameter Name="UC" QueryStringField="UC" />
                <asp:QueryStringParameter Name="AS" QueryStringField="AS" />
                <asp:QueryStringParameter Name="JGN" QueryStringField="JGN" />
                <asp:ControlParameter Name="QANo" ControlID="gv_QAList" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="Title" ControlID="tb_ReplyTitle" PropertyName="Text" />
                <asp:ControlParameter Name="Comments" ControlID="tb_ReplyComments" PropertyName="Text" />
                <asp:SessionParameter Name="CreatedBy" SessionField="SAMUserNo" />
            </InsertParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_FileList" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT FileNo, FileName FROM smart.tfk_SMEQA_File WHERE UniqueClaimNo = @UC ORDER BY FileName">
            <SelectParameters><asp:QueryStringParameter Name="UC" QueryStringField="UC" /></SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_FileUpload" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT FileName, FileContent FROM smart.tfk_SMEQA_File WHERE FileNo = @FileNo">
            <SelectParameters><asp:ControlParameter Name="FileNo" ControlID="gv_FileList" PropertyName="SelectedValue" /></SelectParameters>
        </telririx:PhoenixSqlDataSource>

        <asp:Panel ID="pn_QADetailHeader" runat="server"><b>Details</b></asp:Panel>
        <asp:Panel ID="pn_QADetail" runat="server">
            <asp:MultiView ID="mv_Detail" runat="server" ActiveViewIndex="0">
                <asp:View ID="vw_List" runat="server">
                    <asp:Panel ID="pn_AddNewQuestion" runat="server" Visible="false">
                        <asp:Button ID="bt_New" runat="server" Text="Ask a new question" CommandName="SMEQA_New" OnCommand="bt_OnCommand" />
                    </asp:Panel>
                    <asp:Button ID="bt_Reply" runat="server" Text="Reply to the selected row" CommandName="SMEQA_Reply" OnCommand="bt_OnCommand" />
                    <asp:GridView ID="gv_FileList" runat="server" DataSourceID="sql_FileList" AutoGenerateColumns="false" DataKeyNames="FileNo"
                        OnSelectedIndexChanged="gvFilelist_OnSelectedIndexChanged" EmptyDataText="No files.">
                        <Columns>
                            <asp:CommandField ShowSelectButton="true" SelectText="Download" />
                            <asp:BoundField DataField="FileName" HeaderText="File" />
                        </Columns>
                    </asp:GridView>
                    <asp:Button ID="bt_Close" runat="server" Text="Close" CommandName="Close" OnCommand="bt_OnCommand" />
                </asp:View>
                <asp:View ID="vw_New" runat="server">
                    Team <asp:ListBox ID="lb_Team" runat="server" DataSourceID="sql_Team" DataTextField="TeamTitle" DataValueField="TeamNo" AutoPostBack="true" />
                    User <asp:ListBox ID="lb_UserName" runat="server" DataSourceID="sql_TeamUser" DataTextField="FullName" DataValueField="UserNo" />
                    Title <asp:TextBox ID="tb_Title" runat="server" />
                    Comments <asp:TextBox ID="tb_Comments" runat="server" TextMode="MultiLine" />
                    <asp:Button ID="bt_SubmitNewQuestion" runat="server" Text="Submit" CommandName="Submit_NewQuestion" OnCommand="bt_OnCommand" />
                    <asp:Button ID="bt_CancelNewQuestion" runat="server" Text="Cancel" CommandName="Cancel" OnCommand="bt_OnCommand" />
                </asp:View>
                <asp:View ID="vw_Reply" runat="server">
                    Title <asp:TextBox ID="tb_ReplyTitle" runat="server" />
                    Comments <asp:TextBox ID="tb_ReplyComments" runat="server" TextMode="MultiLine" />
                    <asp:Button ID="bt_SubmitReply" runat="server" Text="Submit" CommandName="Submit_Reply" OnCommand="bt_OnCommand" />
                    <asp:Button ID="bt_CancelReply" runat="server" Text="Cancel" CommandName="Cancel" OnCommand="bt_OnCommand" />
                </asp:View>
            </asp:MultiView>
        </asp:Panel>
        <ajaxToolkit:CollapsiblePanelExtender ID="cpe_QADetail" runat="server" TargetControlID="pn_QADetail"
            CollapseControlID="pn_QADetailHeader" ExpandControlID="pn_QADetailHeader" />
    </form>
</body>
</html>

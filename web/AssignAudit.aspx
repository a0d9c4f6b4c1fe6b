<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssignAudit" %>
<%@ Register TagPrefix="uc" TagName="UNHeader" Src="un1000_header_only_auditor.ascx" %>
<%@ Register TagPrefix="sam3" Namespace="SAM3" Assembly="SAM3" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Assign Audit</title>
    <script>
        function ShowClaimAuditInfo(claimNo) {
            alert('Claim ' + claimNo);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm_AA2002" runat="server" />
        <asp:Panel ID="pn_MenuTitle" runat="server"><h3><asp:Label ID="lbl_MenuTitle" runat="server" /></h3></asp:Panel>
        <asp:HiddenField ID="hf_GroupNo" runat="server" />
        <asp:HiddenField ID="hf_AuditorNo" runat="server" />
        <asp:Panel ID="pn_SearchBox" runat="server">
            Sample type: <telririx:CodeListDropDown ID="cldd_SampleType" runat="server" CategoryValue="SampleType"
                DataTextField="LookupTitle" DataValueField="LookupCode" HeaderText="" />
            <telririx:PhoenixSqlDataSource ID="sql_ddMonth" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
                SelectCommand="SELECT ReportMonth, MonthTitle FROM smart.sam3_ReportMonth ORDER BY ReportMonth DESC" />
            Month: <asp:DropDownList ID="dd_Month" runat="server" DataSourceID="sql_ddMonth" DataTextField="MonthTitle" DataValueField="ReportMonth" />
            <asp:Label ID="lbl_ClaimID" runat="server" Text="Claim ID:" AssociatedControlID="tb_ClaimID" />
            <asp:TextBox ID="tb_ClaimID" runat="server" />
            <asp:Button ID="bt_Search" runat="server" Text="Search" OnClick="gvSearched_Reset" />
        </asp:Panel>

        <asp:MultiView ID="mv_Header" runat="server">
            <asp:View ID="mvv_UNHeader" runat="server"><uc:UNHeader ID="uc_UNHeader" runat="server" /></asp:View>
        </asp:MultiView>

        <telririx:PhoenixSqlDataSource ID="sql_gvClaimList" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="smart.sam3_AssignAudit_ClaimList" SelectCommandType="StoredProcedure"
            CancelSelectOnNullParameter="false" OnSelected="sqlgvClaimList_OnSelected">
            <SelectParameters>
                <asp:ControlParameter Name="SampleTypeNo" ControlID="cldd_SampleType" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="ReportMonth" ControlID="dd_Month" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="ClaimID" ControlID="tb_ClaimID" PropertyName="Text" />
                <asp:Parameter Name="ReturnMessage" Direction="Output" Type="String" Size="10" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_dvUpdateAuditor" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT c.UniqueClaimNo, c.ClaimID, u.FullName AS AuditorName FROM smart.sam3_Claim c
                           LEFT JOIN smart.sam_Master_UserList u ON u.UserNo = c.AuditorNo WHERE c.UniqueClaimNo = @UniqueClaimNo"
            UpdateCommand="UPDATE smart.sam3_Claim SET AuditorNo = @AuditorNo WHERE UniqueClaimNo = @UniqueClaimNo AND GroupNo = @GroupNo">
            <SelectParameters>
                <asp:ControlParameter Name="UniqueClaimNo" ControlID="gv_ClaimList" PropertyName="SelectedValue" />
            </SelectParameters>
            <UpdateParameters>
                <asp:ControlParameter Name="AuditorNo" ControlID="hf_AuditorNo" PropertyName="Value" />
                <asp:ControlParameter Name="GroupNo" ControlID="hf_GroupNo" PropertyName="Value" />
            </UpdateParameters>
        </telririx:PhoenixSqlDataSource>
        <telririx:PhoenixSqlDataSource ID="sql_AuditorList" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT m.AuditorNo, u.FullName FROM smart.sam3_BuddyGroupMember m
                           JOIN smart.sam_Master_UserList u ON u.UserNo = m.AuditorNo WHERE m.GroupNo = @GroupNo ORDER BY u.FullName">
            <SelectParameters>
                <asp:ControlParameter Name="GroupNo" ControlID="hf_GroupNo" PropertyName="Value" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>

        <asp:MultiView ID="mv_UpdateClaims" runat="server">
            <asp:View ID="mvv_ClaimList" runat="server">
                <asp:Label ID="lbl_MoreThan100" runat="server" ForeColor="Red" />
                <sam3:SingleBindGridView ID="gv_ClaimList" runat="server" DataSourceID="sql_gvClaimList" AutoGenerateColumns="false"
                    DataKeyNames="UniqueClaimNo,GroupNo" OnDataBound="gvClaimList_OnDataBound"
                    OnSelectedIndexChanged="gvClaimList_OnSelectedIndexChanged" EmptyDataText="No claims found.">
                    <Columns>
                        <asp:CommandField ShowSelectButton="true" />
                        <asp:TemplateField HeaderText="Claim ID">
                            <ItemTemplate><asp:LinkButton ID="lbt_ClaimID" runat="server" Text='<%# Eval("ClaimID") %>' /></ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="MemberName" HeaderText="Member" />
                        <asp:BoundField DataField="GroupTitle" HeaderText="Group" />
                        <asp:BoundField DataField="AuditorName" HeaderText="Auditor" />
                        <asp:BoundField DataField="ClaimStatus" HeaderText="Status" />
                        <asp:BoundField DataField="UniqueClaimNo" HeaderText="Claim No" Visible="false" />
                    </Columns>
                </sam3:SingleBindGridView>
            </asp:View>
            <asp:View ID="mvv_DetailClaim" runat="server">
                <asp:Panel ID="pn_UpdateAuditor" runat="server" Visible="false">
                    <asp:DetailsView ID="dv_UpdateAuditor" runat="server" DataSourceID="sql_dvUpdateAuditor" AutoGenerateRows="false"
                        DataKeyNames="UniqueClaimNo" OnDataBound="dv_UpdateAuditor_OnDataBound">
                        <Fields>
                            <asp:BoundField DataField="ClaimID" HeaderText="Claim ID" ReadOnly="true" />
                            <asp:TemplateField HeaderText="Auditor">
                                <ItemTemplate><%# Eval("AuditorName") %></ItemTemplate>
                                <EditItemTemplate>
                                    <asp:DropDownList ID="cldd_AuditorList" runat="server" DataSourceID="sql_AuditorList"
                                        DataTextField="FullName" DataValueField="AuditorNo" AppendDataBoundItems="true">
                                        <asp:ListItem Value="-1" Text="-- Select Auditor --" />
                                    </asp:DropDownList>
                                    <asp:Label ID="lbl_Warning" runat="server" ForeColor="Red" Visible="false" />
                                </EditItemTemplate>
                            </asp:TemplateField>
                        </Fields>
                    </asp:DetailsView>
                    <asp:Label ID="lbl_UpdateAuditor" runat="server" Text="Choose the claim's new auditor, then press Update." />
                    <asp:TextBox ID="tb_Transaction" runat="server" Text="U" Visible="false" />
                    <asp:Button ID="bt_UpdateAuditor" runat="server" Text="Update" CommandName="UpdateAuditor" OnCommand="bt_OnCommand" />
                </asp:Panel>
            </asp:View>
        </asp:MultiView>
        <asp:Panel ID="pn_ErrorMessage" runat="server"><asp:Label ID="lbl_ErrorMessage" runat="server" ForeColor="Red" /></asp:Panel>
    </form>
</body>
</html>

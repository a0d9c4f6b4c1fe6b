<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.CM1018" %>
<%@ Register TagPrefix="sam3" Namespace="SAM3" Assembly="SAM3" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>E2E Audit Transfer</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="SM_Report" runat="server" />
        <asp:Panel ID="pn_MenuTitle" runat="server"><h3><asp:Label ID="lbl_MenuTitle" runat="server" /></h3></asp:Panel>
        <telririx:PhoenixSqlDataSource ID="sql_ddMonth" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT ReportMonth, MonthTitle FROM smart.sam3_ReportMonth ORDER BY ReportMonth DESC" />
        Month: <asp:DropDownList ID="dd_Month" runat="server" DataSourceID="sql_ddMonth" DataTextField="MonthTitle" DataValueField="ReportMonth" />
        Platform: <telririx:CodeListDropDown ID="cldd_PlatformNo" runat="server" CategoryValue="Platform"
            DataTextField="LookupTitle" DataValueField="LookupCode" HeaderText="-- Select Platform --" />
        <asp:Button ID="bt_Search" runat="server" Text="Search" OnCommand="bt_Search_Command" />

        <telririx:PhoenixSqlDataSource ID="sql_gvTransferLocation" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="smart.sam3_E2E_TransferLocation_List" SelectCommandType="StoredProcedure">
            <SelectParameters>
                <asp:ControlParameter Name="ReportMonth" ControlID="dd_Month" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="PlatformNo" ControlID="cldd_PlatformNo" PropertyName="SelectedValue" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <asp:Panel ID="Panel1" runat="server">
            <sam3:SingleBindGridView ID="gv_TransferLocation" runat="server" DataSourceID="sql_gvTransferLocation" AutoGenerateColumns="false"
                DataKeyNames="TransferByLocationNo,TransferByLocationTitle" OnRowCommand="gv_TransferLocation_RowCommand"
                Visible="false" EmptyDataText="No audits to transfer.">
                <Columns>
                    <asp:ButtonField CommandName="SelectLocation" Text="Select" />
                    <asp:BoundField DataField="TransferByLocationTitle" HeaderText="Location" />
                    <asp:BoundField DataField="AuditsToTransfer" HeaderText="Audits to transfer" />
                    <asp:BoundField DataField="AuditsTransferred" HeaderText="Audits transferred" />
                </Columns>
            </sam3:SingleBindGridView>
        </asp:Panel>

        <telririx:PhoenixSqlDataSource ID="sql_gvBuddyGroup" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT GroupNo, GroupTitle FROM smart.sam3_BuddyGroup WHERE TransferByLocationNo = @TransferByLocationNo ORDER BY GroupTitle">
            <SelectParameters>
                <asp:ControlParameter Name="TransferByLocationNo" ControlID="gv_TransferLocation" PropertyName="SelectedValue" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <asp:Panel ID="Panel2" runat="server">
            <asp:Label ID="lbl_TrasnferByLocationTitle" runat="server" />
            <asp:DropDownList ID="ddl_BuddyGroup" runat="server" DataSourceID="sql_gvBuddyGroup" DataTextField="GroupTitle"
                DataValueField="GroupNo" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddl_BuddyGroup_SelectedIndexChanged" />
        </asp:Panel>

        <telririx:PhoenixSqlDataSource ID="sql_gvBuddyGroupMembers" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="smart.sam3_E2E_BuddyGroupMember_List" SelectCommandType="StoredProcedure">
            <SelectParameters>
                <asp:ControlParameter Name="GroupNo" ControlID="ddl_BuddyGroup" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="ReportMonth" ControlID="dd_Month" PropertyName="SelectedValue" />
                <asp:ControlParameter Name="PlatformNo" ControlID="cldd_PlatformNo" PropertyName="SelectedValue" />
            </SelectParameters>
        </telririx:PhoenixSqlDataSource>
        <asp:Panel ID="Panel3" runat="server" Visible="false">
            <asp:GridView ID="gv_BuddyGroupMember" runat="server" DataSourceID="sql_gvBuddyGroupMembers" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="AuditorNo" HeaderText="Auditor No" />
                    <asp:BoundField DataField="FullName" HeaderText="Auditor" />
                    <asp:BoundField DataField="AuditsAssigned" HeaderText="Audits assigned" />
                    <asp:TemplateField HeaderText="Audits to transfer">
                        <ItemTemplate><asp:TextBox ID="AuditsTransfer" runat="server" Columns="4" /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:Panel ID="pn_Action" runat="server">
                <asp:Button ID="bt_Transfer" runat="server" Text="Transfer" CommandName="Transfer" OnCommand="bt_Transfer_Command" />
            </asp:Panel>
        </asp:Panel>
        <asp:Panel ID="Panel4" runat="server"><asp:Label ID="lbl_Result" runat="server" /></asp:Panel>
        <asp:Panel ID="pn_ErrorMessage" runat="server"><asp:Label ID="lbl_ErrorMessage" runat="server" ForeColor="Red" /></asp:Panel>
    </form>
</body>
</html>

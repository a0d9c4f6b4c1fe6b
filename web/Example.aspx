<%@ Page Language="C#" AutoEventWireup="true" Inherits="Example" %>
<%@ Register TagPrefix="uc" TagName="SMEQA" Src="TFK_uc_SMEQA.ascx" %>
<%@ Register TagPrefix="sam3" Namespace="SAM3" Assembly="SAM3" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Control examples</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Questions to SME</h3>
        <uc:SMEQA ID="uc_SMEQA" runat="server" />

        <h3>Code lists</h3>
        <telririx:CodeListDropDown ID="cldd_Region" runat="server" CategoryValue="Region" DataTextField="LookupTitle"
            DataValueField="LookupCode" HeaderText="-- Select Region --" ShowAllSelectionEnabled="true" />
        <telririx:CodeListRadioButtonList ID="clrbl_SampleType" runat="server" CategoryValue="SampleType"
            DataTextField="LookupTitle" DataValueField="LookupCode" RepeatDirection="Horizontal" />
        <telririx:CodeListCheckBoxList ID="clcbl_Platform" runat="server" CategoryValue="Platform"
            DataTextField="LookupTitle" DataValueField="LookupCode" RepeatDirection="Horizontal" />

        <h3>Table lookups</h3>
        <telririx:DataDropDownList ID="ddl_User" runat="server" DataTable="smart.sam_Master_UserList"
            DataTextField="FullName" DataValueField="UserNo" HeaderText="-- Select User --" />
        <telririx:p10_DropDown ID="p10dd_Priority" runat="server" DataTable="smart.p10_CodeList" CategoryValue="Priority"
            DataTextField="LookUpTitle" DataValueField="LookupNo" />
        <telririx:p10_RadioButton ID="p10rb_Priority" runat="server" DataTable="smart.p10_CodeList" CategoryValue="Priority"
            DataTextField="LookUpTitle" DataValueField="LookupNo" RepeatDirection="Horizontal" />
        <telririx:SampleAuditor ID="sa_Auditor" runat="server" DataTable="smart.sem_qry_SammpleAuditor" SampleNo="7"
            DataTextField="FullName" DataValueField="UserNo" />
        <telririx:pbc_RadioButtonList ID="pbc_Employee" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            DataTextField="FullName" DataValueField="EmployeeNo" RepeatDirection="Horizontal" />
        <telririx:LabelConvert ID="lblc_Note" runat="server" />

        <h3>Grid and details from procedures</h3>
        <telririx:PhoenixGridView ID="gv_Summary" runat="server" AutoGenerateColumns="false" ShowExcel="true"
            ExcelName="AuditorSummary" ExcelIncludeFooter="true">
            <Columns>
                <telririx:PhoenixBoundField DataField="FullName" HeaderText="Auditor" HeaderToolTip="Auditor's full name" />
                <telririx:PhoenixBoundField DataField="Audits" HeaderText="Audits" CalculateFooter="true" HeaderToolTip="E2E audits assigned" />
                <telririx:PhoenixBoundField DataField="Claims" HeaderText="Claims" CalculateFooterAverage="true" />
                <telririx:PhoenixBoundField DataField="Errors" HeaderText="Errors" CalculateFooter="true" HideIfZero="true" />
                <telririx:PhoenixButtonField DataTextField="Claims" HeaderText="Claims" CommandName="Claims"
                    CalculateFooterAverage="true" HeaderToolTip="Claims as links" />
                <telririx:PhoenixBoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" CalculateFooter="true" />
                <telririx:PhoenixCommandField ShowSelectButton="true" ButtonType="Button" />
            </Columns>
        </telririx:PhoenixGridView>
        <telririx:PhoenixDetailsView ID="dv_Auditor" runat="server" ShowExcel="true" ExcelName="Auditor" AutoGenerateRows="true">
            <Fields>
                <asp:TemplateField HeaderText="Reviewed">
                    <ItemTemplate><asp:RadioButtonList ID="rbl_Reviewed" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                        <asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></asp:RadioButtonList></ItemTemplate>
                </asp:TemplateField>
            </Fields>
        </telririx:PhoenixDetailsView>
        <asp:DropDownList ID="dd_Codes" runat="server" />
        <asp:ListBox ID="lb_Numbers" runat="server" />
        <asp:Button ID="bt_SqlError" runat="server" Text="Call a procedure with a wrong parameter" OnClick="bt_SqlError_Click" />
        <asp:Label ID="lbl_SqlError" runat="server" />

        <h3>Dates</h3>
        <asp:TextBox ID="tb_Date" runat="server" />
        <asp:CustomValidator ID="cv_Date" runat="server" ControlToValidate="tb_Date" ValidateEmptyText="true"
            ValidationGroup="Dates" OnServerValidate="ValidateDate" ErrorMessage="Use MM/dd/yyyy" />
        <asp:TextBox ID="tb_DateTime" runat="server" />
        <asp:CustomValidator ID="cv_DateTime" runat="server" ControlToValidate="tb_DateTime" ValidateEmptyText="true"
            ValidationGroup="Dates" OnServerValidate="ValidateDateTime" ErrorMessage="Use MM/dd/yyyy HH:mm" />
        <telririx:PhoenixButton ID="bt_CheckDates" runat="server" Text="Check dates" ValidationGroup="Dates"
            ConfirmMessage="Check the dates?" ConfirmValidation="true" OnClick="bt_CheckDates_Click" />
        <asp:Label ID="lbl_Dates" runat="server" />

        <h3>Totals and exports</h3>
        <asp:Panel ID="pn_Export" runat="server">
            <asp:Label ID="lbl_ExportTitle" runat="server" Text="Claim figures" />
            <asp:GridView ID="gv_Figures" runat="server" AutoGenerateColumns="false" ShowFooter="true">
                <Columns>
                    <asp:BoundField DataField="ClaimID" HeaderText="Claim" />
                    <asp:BoundField DataField="Amount" HeaderText="Amount" />
                    <asp:BoundField DataField="Share" HeaderText="Share" />
                    <asp:BoundField DataField="Paid" HeaderText="Paid" DataFormatString="{0:N2}" />
                </Columns>
            </asp:GridView>
            Reviewed: <asp:RadioButtonList ID="rbl_FiguresReviewed" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                <asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></asp:RadioButtonList>
        </asp:Panel>
        <asp:Button ID="bt_CountTotal" runat="server" Text="Count totals" OnClick="bt_CountTotal_Click" />
        <asp:Button ID="bt_GridToExcel" runat="server" Text="Grid to .xls" OnClick="bt_GridToExcel_Click" />
        <asp:Button ID="bt_PageToExcel" runat="server" Text="Panel to .xls" OnClick="bt_PageToExcel_Click" />
        <asp:Button ID="bt_PageToWord" runat="server" Text="Panel to .doc" OnClick="bt_PageToWord_Click" />

        <h3>Find a row in a paged grid</h3>
        <telririx:PhoenixSqlDataSource ID="sql_Claims" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
            SelectCommand="SELECT ClaimID, MemberName FROM smart.sam3_Claim ORDER BY ClaimID" />
        <sam3:SingleBindGridView ID="gv_Paged" runat="server" DataSourceID="sql_Claims" AllowPaging="true" PageSize="2"
            AutoGenerateColumns="false" SelectedRowStyle-BackColor="Yellow">
            <Columns>
                <asp:TemplateField HeaderText="Claim">
                    <ItemTemplate><asp:LinkButton ID="lbt_Claim" runat="server" Text='<%# Eval("ClaimID") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="MemberName" HeaderText="Member" />
            </Columns>
        </sam3:SingleBindGridView>
        <asp:TextBox ID="tb_Find" runat="server" />
        <asp:Button ID="bt_Find" runat="server" Text="Find" OnClick="bt_Find_Click" />
        <asp:Label ID="lbl_Find" runat="server" />

        <h3>Mail</h3>
        From <asp:TextBox ID="tb_MailFrom" runat="server" Text="alice.smith@example.com" />
        to user number <asp:TextBox ID="tb_MailUserNo" runat="server" />
        <asp:Button ID="bt_SendMail" runat="server" Text="Send mail" OnClick="bt_SendMail_Click" />
        <asp:Label ID="lbl_Mail" runat="server" />
    </form>
</body>
</html>

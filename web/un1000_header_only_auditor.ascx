<%@ Control Language="C#" AutoEventWireup="true" Inherits="SAM3_Control_UN1000_Header_Only_Auditor" %>
<asp:HiddenField ID="hf_UniqueClaimNo" runat="server" />
<asp:HiddenField ID="hf_AuditStageNo" runat="server" />
<asp:HiddenField ID="hf_SampleTypeNo" runat="server" />
<asp:HiddenField ID="hf_GroupNo" runat="server" />
<telririx:PhoenixSqlDataSource ID="sql_fvSingleClaim" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
    SelectCommand="SELECT c.ClaimID, c.MemberName, c.ClaimAmount, c.ClaimStatus, c.ReportMonth, s.LookupTitle AS SampleType, g.GroupTitle, u.FullName AS AuditorName
                   FROM smart.sam3_Claim c
                   LEFT JOIN smart.sam_System_CodeList s ON s.LookUpCategory = 'SampleType' AND s.LookupCode = c.SampleTypeNo
                   LEFT JOIN smart.sam3_BuddyGroup g ON g.GroupNo = c.GroupNo
                   LEFT JOIN smart.sam_Master_UserList u ON u.UserNo = c.AuditorNo
                   WHERE c.UniqueClaimNo = @UniqueClaimNo AND c.SampleTypeNo = @SampleTypeNo AND c.GroupNo = @GroupNo">
    <SelectParameters>
        <asp:ControlParameter Name="UniqueClaimNo" ControlID="hf_UniqueClaimNo" PropertyName="Value" />
        <asp:ControlParameter Name="SampleTypeNo" ControlID="hf_SampleTypeNo" PropertyName="Value" />
        <asp:ControlParameter Name="GroupNo" ControlID="hf_GroupNo" PropertyName="Value" />
    </SelectParameters>
</telririx:PhoenixSqlDataSource>
<asp:FormView ID="fv_SingleClaim" runat="server" DataSourceID="sql_fvSingleClaim">
    <ItemTemplate>
        Claim <b><%# Eval("ClaimID") %></b> | <%# Eval("SampleType") %> | <%# Eval("ReportMonth") %> |
        Member <%# Eval("MemberName") %> | Amount <%# Eval("ClaimAmount") %> | <%# Eval("ClaimStatus") %> |
        <%# Eval("GroupTitle") %> | Auditor <%# Eval("AuditorName") %>
    </ItemTemplate>
</asp:FormView>

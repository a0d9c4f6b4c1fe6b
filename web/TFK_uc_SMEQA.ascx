<%@ Control Language="C#" AutoEventWireup="true" Inherits="TFK_uc_SMEQA" %>
<asp:HiddenField ID="hf_UniqueClaimNo" runat="server" />
<asp:HiddenField ID="hf_AuditStageNo" runat="server" />
<asp:HiddenField ID="hf_JobGroupNo" runat="server" />
<asp:HiddenField ID="hf_ViewMode" runat="server" />
<telririx:PhoenixSqlDataSource ID="sql_fvAuditorActionSMECount" runat="server" ConnectionString="<%$ ConnectionStrings:SAMAudit %>"
    CancelSelectOnNullParameter="false"
    SelectCommand="SELECT COUNT(*) AS QuestionCount FROM smart.tfk_SMEQA WHERE UniqueClaimNo = @UniqueClaimNo
                   AND AuditStageNo = @AuditStageNo AND JobGroupNo = @JobGroupNo AND ParentQANo IS NULL">
    <SelectParameters>
        <asp:ControlParameter Name="UniqueClaimNo" ControlID="hf_UniqueClaimNo" PropertyName="Value" />
        <asp:ControlParameter Name="AuditStageNo" ControlID="hf_AuditStageNo" PropertyName="Value" />
        <asp:ControlParameter Name="JobGroupNo" ControlID="hf_JobGroupNo" PropertyName="Value" />
    </SelectParameters>
</telririx:PhoenixSqlDataSource>
<asp:Panel ID="pn_AuditorAction" runat="server">
    <asp:ImageButton ID="ibt_QuestionToSME" runat="server" ImageUrl="node_modules/bootstrap-icons/icons/question-circle.svg"
        AlternateText="Q to SME" CommandName="OpenSME" OnCommand="bt_OnCommand" OnClientClick="this.nextElementSibling.click(); return false;" />
    <asp:LinkButton ID="lbt_QuestionToSME" runat="server" />
</asp:Panel>
<asp:Panel ID="pn_SMEQA" runat="server" style="width: 90%; height: 85%; background: #fff; border: 1px solid #888">
    <iframe id="iframe_TFK_SMEQA_PopUp" runat="server" style="width: 100%; height: 90%; border: 0"></iframe>
    <asp:Button ID="bt_CloseSMEQA" runat="server" Text="Close" OnClick="bt_CloseSMEQA_OnClick" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="mpe_pn_Response" runat="server" TargetControlID="lbt_QuestionToSME" PopupControlID="pn_SMEQA" />

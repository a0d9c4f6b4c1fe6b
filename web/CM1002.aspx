<%@ Page Language="C#" AutoEventWireup="true" Inherits="CM1002" %>
<%@ Register TagPrefix="sam3" Namespace="SAM3" Assembly="SAM3" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Menu</title></head>
<body>
    <form id="form1" runat="server">
        <sam3:SelectedNodeTreeView ID="tv_Menu" runat="server" OnSelectedNodeChanged="tv_Menu_OnSelectedNodeChanged" />
    </form>
</body>
</html>

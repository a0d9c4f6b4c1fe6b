<%@ Page Language="C#" AutoEventWireup="true" Inherits="CM0002" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Logout</title></head>
<body>
    <form id="form1" runat="server">
        <a href="CM1001.aspx">Sign in</a>
    </form>
</body>
</html>

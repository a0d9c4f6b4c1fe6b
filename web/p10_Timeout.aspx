<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Session ended</title></head>
<body>
    <p>Your session has ended.</p>
    <a href="CM1001.aspx" target="_top">Sign in again</a>
</body>
</html>

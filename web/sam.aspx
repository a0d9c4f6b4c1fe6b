<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Smart Audit Master</title></head>
<body style="margin: 0">
    <iframe id="iframe_Menu" src="CM1002.aspx" style="width: 19%; height: 98vh; border: 0"></iframe>
    <iframe id="iframe_Main" name="iframe_Main" style="width: 80%; height: 98vh; border: 0"></iframe>
</body>
</html>

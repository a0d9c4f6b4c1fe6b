<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardPage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Smart Audit Master</title>
    <link rel="stylesheet" href="node_modules/bootstrap/dist/css/bootstrap.min.css" />
    <link rel="stylesheet" href="node_modules/bootstrap-icons/font/bootstrap-icons.css" />
    <style>
        .hidden { display: none; }
        .bg-logo { background-color: #1d3c6e; }
        .bg-logo .navbar-brand { color: #fff; }
        .navbar-custom { background-color: #e9eef6; }
        #iframe_Page { width: 100%; height: 80vh; border: 0; }
    </style>
    <script src="node_modules/jquery/dist/jquery.min.js"></script>
    <script src="node_modules/bootstrap/dist/js/bootstrap.bundle.min.js"></script>
    <script>
        // A menu page opens in the frame, is logged, and brings that menu's banners.
        $(document).on('click', 'a.dropdown-item[menuNo]', function (e) {
            e.preventDefault();
            document.getElementById('iframe_Page').src = this.getAttribute('href');
            document.getElementById('hf_MenuNo').value = this.getAttribute('menuNo');
            PageMethods.sub_LogAccess(document.getElementById('hf_UserNo').value, $(this).text());
            document.getElementById('btn_AddBanner').click();
        });
        // Choosing the other app keeps it in the app cookie and rebuilds the menu.
        $(document).on('click', '#app-dropdown .dropdown-item:not(.disabled)', function (e) {
            e.preventDefault();
            PageMethods.sub_SetCookies($(this).text(), function () { location.reload(); });
        });
        // A dismissed non-persistent banner stays hidden for the browser session.
        function hideNonPersistentBanners() {
            $('.nonPersistentBanner').each(function () {
                if (sessionStorage.getItem('dismissed-' + this.id)) $(this).remove();
            });
        }
        function setBannerClickHandler() {
            $('.nonPersistentBanner .close').off('click.sam').on('click.sam', function () {
                sessionStorage.setItem('dismissed-' + $(this).closest('.alert').attr('id'), '1');
            });
        }
        function showMaintenanceModal(html, js) {
            $('#maintenanceModalBody').html(html);
            $('#maintenanceModal').modal('show');
            if (js) new Function(js)();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm_MenuSize" runat="server" EnablePageMethods="true" />
        <asp:HiddenField ID="hf_UserNo" runat="server" />
        <asp:HiddenField ID="hf_MenuNo" runat="server" />
        <asp:HiddenField ID="hf_App" runat="server" Value="SAM3" />
        <asp:HiddenField ID="hf_iFrameLoaded" runat="server" />
        <div id="pnl_NavBar" runat="server"></div>
        <asp:Button ID="btn_AddBanner" runat="server" OnClick="btn_AddBanner_OnClick" style="display: none" />
        <asp:UpdatePanel ID="pnl_Banners" runat="server" UpdateMode="Conditional">
            <Triggers><asp:AsyncPostBackTrigger ControlID="btn_AddBanner" EventName="Click" /></Triggers>
            <ContentTemplate></ContentTemplate>
        </asp:UpdatePanel>
        <iframe id="iframe_Page" name="iframe_Page" onload="document.getElementById('hf_iFrameLoaded').value = '1';"></iframe>
        <div class="modal fade" id="maintenanceModal" tabindex="-1" role="dialog">
            <div class="modal-dialog" role="document"><div class="modal-content">
                <div class="modal-header"><h5 class="modal-title">Maintenance</h5></div>
                <div class="modal-body" id="maintenanceModalBody"></div>
            </div></div>
        </div>
    </form>
</body>
</html>

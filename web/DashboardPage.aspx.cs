/*
 * Builds the navigation bar and alert banners for a signed-in user from stored-procedure results,
 * and also exposes static page methods for logging menu access, setting the app cookie and
 * checking maintenance. On a first, non-postback load with a positive session user number,
 * Page_Load saves that number for the request, reads or writes the "app" cookie, runs the
 * maintenance check and then builds the nav, which ends by loading banners; any other first load
 * is redirected. The user number and maintenance flag are shared through per-request
 * HttpContext.Items, so sub_CheckMaintenance must run before sub_BuildNav for the flag to reach
 * the menu query.
 */
#region using declarations
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using System.Web.Services;
#endregion

/// <summary>
/// Main page for navigation to specific pages.
/// </summary>
public class DashboardPage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected ScriptManager sm_MenuSize;
    protected System.Web.UI.HtmlControls.HtmlGenericControl pnl_NavBar;
    protected UpdatePanel pnl_Banners;
    protected Button btn_AddBanner;
    protected HiddenField hf_UserNo;
    protected HiddenField hf_MenuNo;
    protected HiddenField hf_App;
    protected HiddenField hf_iFrameLoaded;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Casts Context.Profile directly, so a profile of any other type throws InvalidCastException
    /// instead of returning null.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }


    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    // Kept per request: a static field would be shared by every user's request.
    private static string UserNo
    {
        // HttpContext.Items is empty at the start of every request, so reads yield "0" wherever
        // Page_Load has not set the value, including a separate page-method call.
        get { return (string)HttpContext.Current.Items["DashboardPage.UserNo"] ?? "0"; }
        set { HttpContext.Current.Items["DashboardPage.UserNo"] = value; }
    }
    private static bool IsMaintenance
    {
        // Equals(object, true) gives false both when no entry exists and when the entry is
        // anything other than a boxed true.
        get { return Equals(HttpContext.Current.Items["DashboardPage.IsMaintenance"], true); }
        set { HttpContext.Current.Items["DashboardPage.IsMaintenance"] = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The null and empty checks short-circuit, so Convert.ToInt32 runs only on a non-empty
            // session value.
            if (Session["SamUserNo"] != null && Session["SamUserNo"].ToString() != "" && Convert.ToInt32(Session["SamUserNo"]) > 0)
            {                
                //userNo
                this.hf_UserNo.Value = Session["SamUserNo"].ToString();
                UserNo = Session["SamUserNo"].ToString();
                // Reset before the check so that only sub_CheckMaintenance can switch the flag on
                // for this request.
                IsMaintenance = false;

                //get App Cookie then build navigation
                sub_GetCookies();     
                
                //check for maintenance
                sub_CheckMaintenance();
                //set navigation
                sub_BuildNav();
            }
            else
            {
                // Users without a positive session user number get no navigation or banners.
                Response.Redirect("CM1001.aspx");
            }
        }
    }

    [WebMethod]
    public static void sub_LogAccess(string userNo, string menuTitle)
    {

        // Titles without "disguise" or "pbc" (case-insensitive) are always logged; titles
        // containing either are logged only when the host has at least 15 characters and does not
        // start with the fixed prefix. Example: host "localhost" (9 characters) with title "PBC
        // Report" writes no log row.
        if ((!menuTitle.ToLower().Contains("disguise") && 
             !menuTitle.ToLower().Contains("pbc")) ||
            ((HttpContext.Current.Request.Url.Host.Length >= 15) &&
            (HttpContext.Current.Request.Url.Host.Substring(0, 15) != "sam3.healthcare")))
        {
            // Parameter names and values are parallel arrays, matched by index.
            string[] parms = new string[] {
                "UserNo", 
                "MenuTitle", 
                "Browser"
            };
            string[] values = new string[] { 
                userNo,
                menuTitle,
                getAgent()
             };
            PhoenixUtils.sub_StoredProcedure_NonQuery("sys_LogAccess", parms, values);
        }
    }


    /// <summary>
    /// Tokens are tested in order, and the order matters: Edge agents also contain "Chrome/" and
    /// Chrome agents also contain "Safari/". The text after the first occurrence of the matched
    /// token is cut at the first '.', so "Chrome/120.0.1 Safari/537.36" gives "Chrome : 120". When
    /// no token matches, an empty string is returned.
    /// </summary>
    private static string getAgent()
    {        

        string userAgent = HttpContext.Current.Request.UserAgent;
        string browserversion = "";

        if (userAgent.IndexOf("Edg/") > -1) {
            browserversion = "Edge : " + userAgent.Split(new string[] { "Edg/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if(userAgent.IndexOf("Edge/")> -1) {
            browserversion = "Edge : " + userAgent.Split(new string[] { "Edge/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Chrome/") > -1) { 
            browserversion = "Chrome : " + userAgent.Split(new string[] { "Chrome/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Safari/") > -1) {
            browserversion = "Safari : " + userAgent.Split(new string[] { "Safari/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Firefox/") > -1) { 
            browserversion = "Firefox : " + userAgent.Split(new string[] { "Firefox/" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("rv:") > -1) { 
            browserversion = "Internet Explorer : " + userAgent.Split(new string[] { "rv:" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("MSIE") > -1)
        {
            // Nothing trims the text after "MSIE", so "MSIE 10.0" yields "Internet Explorer :  10"
            // with the space kept.
            browserversion = "Internet Explorer : " + userAgent.Split(new string[] { "MSIE" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        else if (userAgent.IndexOf("Other") > -1)
        {
            browserversion = "Other : " + userAgent.Split(new string[] { "Other" }, StringSplitOptions.None)[1].Split('.')[0];
        }
        return browserversion;
    }

    [WebMethod]
    public static void sub_SetCookies(string app)
    {
        // Adds an "app" response cookie that expires three days after the server's local time; it
        // is called both from the browser and from server code during the page load.
        HttpCookie c = new HttpCookie("app");
        c.Value = app;
        c.Expires = DateTime.Now.AddDays(3);
        HttpContext.Current.Response.Cookies.Add(c);
    }

    private void sub_GetCookies()
    {
        if (Request.Cookies["app"] != null && Request.Cookies["app"].Value != null)
        {
            // A saved app choice seeds hf_App, but sub_BuildNav may still overwrite it when the
            // user can reach only one app.
            hf_App.Value = Request.Cookies["app"].Value;
        }
        else
        {
            // With no cookie, whatever hf_App holds at this point is written back as the cookie.
            sub_SetCookies(hf_App.Value);
        }
    }

    /// <summary>
    /// Picks the active app from the menu rows: rows with AppNo 1 enable SAM3 and rows with AppNo 2
    /// enable ACCLAIM, while AppNo 0 rows appear under either app. With only one app available it
    /// is forced; with both, the saved choice is used, and any value other than "SAM3" selects
    /// ACCLAIM. With no AppNo 2 rows at all, SAM3 is chosen even when no AppNo 1 rows exist.
    /// </summary>
    private void sub_BuildNav()
    {
        bool firstRow = true;
        
        DataTable dt;

        string[] parm = {
            "UserNo",
            "IsMaintenance"
        };

        // bool.ToString gives "True" or "False", which is what the procedure receives.
        string[] values = {
            hf_UserNo.Value,
            IsMaintenance.ToString()
        };

        dt = PhoenixUtils.sub_StoredProcedure_DataTable("sam3_MyMenu_List", parm, values);

        DataView dv = new DataView(dt);
        dv.RowFilter = "AppNo in (1)";
        bool showSAM = dv.Count > 0;

        dv.RowFilter = "AppNo in (2)";
        bool showACCLAIM = dv.Count > 0;
        //filter dataview dependent on selected App
        if (!showACCLAIM)
        {
            hf_App.Value = "SAM3";
            dv.RowFilter = "AppNo in (0,1)";
        }
        else if (!showSAM)
        {
            hf_App.Value = "ACCLAIM";
            dv.RowFilter = "AppNo in (0,2)";
        }
        else
        {
            dv.RowFilter = hf_App.Value == "SAM3" ? "AppNo in (0,1)" : "AppNo in (0,2)";
        }
        //set cookie
        sub_SetCookies(hf_App.Value);

        string environment = "";
        string host = HttpContext.Current.Request.Url.Host;

        // Only hosts with exactly one hyphen get a suffix: "test-web.local" gives " - TEST", while
        // hosts with no hyphen or with two or more show none.
        if (host.Split('-').Length == 2)
        {
            environment = " - " + HttpContext.Current.Request.Url.Host.Split('-')[0].ToUpper();
        }

        StringBuilder sbNav = new StringBuilder(
            @"<nav class='navbar navbar-expand-lg bg-logo'>
                <a id='logo' class='navbar-brand' href='sam.aspx'>Smart Audit Master{env}</a>
                </nav>
                <nav class='navbar navbar-expand-lg navbar-light navbar-custom'>
                {appLink}
                <div id='app-dropdown' class='dropdown-menu' aria-labelledby='navbarDropdownMenuLink'>
                    <a class='dropdown-item {sam3Enabled}' href='#'>SAM3</a>
                    <a class='dropdown-item {acclaimEnabled}' href='#'>ACCLAIM</a>
                </div>
                <button class='navbar-toggler' type='button' data-toggle='collapse' data-target='#navbarNavDropdown' aria-controls='navbarNavDropdown' aria-expanded='false' aria-label='Toggle navigation'>
                    <span class='navbar-toggler-icon'></span>
                </button>
                <div class='collapse navbar-collapse' id='navbarNavDropdown'>
                    <ul class='navbar-nav mr-auto'>");

        // Replacement order matters: {appLink} inserts text that itself contains {appName}, which
        // is filled on the next line.
        sbNav.Replace("{env}", environment);
        sbNav.Replace("{appLink}", showSAM && showACCLAIM ? "<a class='navbar-brand dropdown-toggle' href='#' id='navbarDropdownMenuLink' data-toggle='dropdown' aria-haspopup='true' aria-expanded='false'>{appName}</a>" : "<a class='navbar-brand'>{appName}</a>");
        sbNav.Replace("{appName}", HttpUtility.HtmlEncode(hf_App.Value));
        // The entry for the current app gets the disabled class, so only the other app can be
        // picked from the dropdown.
        sbNav.Replace("{sam3Enabled}", hf_App.Value == "SAM3" ? "disabled" : "");
        sbNav.Replace("{acclaimEnabled}", hf_App.Value == "ACCLAIM" ? "disabled" : "");


        // Rows are read by column position (1 parent, 2 title, 4 icon, 5 page) and are expected to
        // be ordered with each top-level row (parent "0") followed by its children.
        for (int i = 0; i < dv.Count; i++)
        {
            DataRowView dr = dv[i];
            string navParent = dr[1].ToString();
            string menuTitle = dr[2].ToString();
            string navIcon = dr[4].ToString();
            string menuWebpage = dr[5].ToString();
            bool hideIcon = false;
            // True when the next row exists and is also top-level, so a top-level row with no
            // children matches no branch below and renders nothing. Example: rows P1(0), P2(0),
            // C(7) render only P2 as a dropdown that holds C.
            bool isMenuLast = i < (dv.Count - 1) && dv[i + 1][1].ToString() == "0";

            if (menuTitle == "Logout")
            {
                // Closes the open dropdown and the left-hand list, then starts a right-aligned
                // list with the user name and the logout link.
                StringBuilder usernameAndLogout = new StringBuilder(
               @"</div></li></ul><ul class='navbar-nav'>
                        <li class='nav-item'>
                            <span class='nav-link active' href='#'>{userName}</span>
                        </li>
                        <li class='nav-item'>
                            <a class='nav-link' href='{webPage}'>{menuTitle}</a>
                        </li>");

                usernameAndLogout.Replace("{userName}", HttpUtility.HtmlEncode(Session["SAMUserName"].ToString()));
                usernameAndLogout.Replace("{webPage}", menuWebpage);
                usernameAndLogout.Replace("{menuTitle}", menuTitle);
                
                sbNav.Append(usernameAndLogout);
            }else if (navParent == "0"  && !isMenuLast)
            {
                if (!firstRow)
                {
                    // Closes the previous dropdown before a new one opens; it is skipped on the
                    // first row because nothing is open yet.
                    sbNav.Append("</div></li>");
                }
                StringBuilder sbSideList = new StringBuilder(
               @"<li class='nav-item dropdown'>
                        <a class='nav-link dropdown-toggle' id='navbarDropdownMenuLink' role='button' data-toggle='dropdown' aria-expanded='false'>
                            <img class='{showIcon}' src='Images/MenuIcon/{iconName}' width='15' height='15'>
                            &nbsp;{menuTitle}
                        </a>
                        <div class='dropdown-menu' aria-labelledby='navbarDropdownMenuLink'>");

                sbSideList.Replace("{iconName}", navIcon);
                sbSideList.Replace("{menuTitle}", menuTitle);
                // hideIcon stays false in this method, so every dropdown icon gets the "hidden"
                // class.
                sbSideList.Replace("{showIcon}", hideIcon ? "" : "hidden");
                sbNav.Append(sbSideList);

            }
            else if (navParent != "0")
            {
                // Uses '&' when the page URL already has a query string. Example:
                // "Report.aspx?id=3" with title "Monthly Report" becomes
                // "Report.aspx?id=3&MenuTitle=Monthly+Report".
                string queryParam = menuWebpage.IndexOf("?") > -1 ? "&" : "?";

                StringBuilder sbSideList = new StringBuilder(
              @"<a class='dropdown-item' menuNo={menuNo} href='{webPage}{queryParamChar}MenuTitle={menuTitleParam}'>{menuTitle}</a>");

                sbSideList.Replace("{webPage}", menuWebpage);
                sbSideList.Replace("{queryParamChar}", queryParam);
                sbSideList.Replace("{menuTitleParam}", HttpUtility.UrlEncode(menuTitle));
                sbSideList.Replace("{menuTitle}", menuTitle);
                // The menuNo attribute gets the row's parent column value.
                sbSideList.Replace("{menuNo}", navParent);
                sbNav.Append(sbSideList);
            }
            firstRow = false;
        }
        // Closes the main list, the collapse div and the second nav opened by the template.
        sbNav.Append("</ul></div></nav>");
        pnl_NavBar.Controls.Add(new LiteralControl(sbNav.ToString()));
        // Runs after the nav so the banner query sees the app resolved above; the handler does not
        // use sender or e, so nulls are passed.
        btn_AddBanner_OnClick(null, null);

    }

    /// <summary>
    /// Fetches banners for the current app and the menu number held in hf_MenuNo, builds one alert
    /// div per row by column position and adds them all as a single literal to the update panel.
    /// Flags are compared to the strings "True" and "False".
    /// </summary>
    protected void btn_AddBanner_OnClick(Object sender, EventArgs e)
    {
        DataTable dt;
        string[] parm = {
            "Option",
            "App",
            "MenuNo"
        };
        string[] values = {
            "GetBannerList",
            hf_App.Value,
            hf_MenuNo.Value
        };
        dt = PhoenixUtils.sub_StoredProcedure_DataTable("sys_Banner_Transaction", parm, values);

        LiteralControl ltl = new LiteralControl();

        foreach (DataRow row in dt.Rows)
        {
            string BannerNo = row[0].ToString();
            string BannerTitle = row[1].ToString();
            string BannerMessage = row[2].ToString();
            string BannerType = row[3].ToString();
            string BannerIsPersistent = row[4].ToString();
            string BannerIsDismissible = row[5].ToString();
            string BannerClass = "";
            string bannerColor;
            string textColor;
            string iconClass;

            // Only dismissible banners get a persistence class; non-dismissible ones get none.
            if (BannerIsDismissible == "True")
            {
                BannerClass = BannerIsPersistent == "True" ? "persistentBanner" : "nonPersistentBanner";
            }

            switch (BannerType)
            {
                case "Red":
                    bannerColor = "bg-danger";
                    textColor = "text-light";
                    iconClass = "bi-exclamation-octagon";
                    break;
                case "Yellow":
                    bannerColor = "bg-warning";
                    textColor = "text-dark";
                    iconClass = "bi-exclamation-triangle-fill";
                    break;
                case "Green":
                    bannerColor = "bg-success";
                    textColor = "text-light";
                    iconClass = "bi-info-circle";
                    break;
                // Any type other than Red, Yellow or Green falls back to the info style.
                default:
                    bannerColor = "bg-info";
                    textColor = "text-light";
                    iconClass = "bi-exclamation-diamond";
                    break;
            }

            StringBuilder alertBanner = new StringBuilder(
                @"<div id='banner-{bannerNo}' class='alert alert-danger alert-dismissible fade show {bgColor} {textColor} {bannerClass}'>
                    <i class='bi {iconClass}'></i>
                    <strong>{bannerTitle}</strong> {bannerMessage}
                    <button type='button' class='close {bannerIsDismissible}' data-dismiss='alert' aria-label='Close'>
                        <span aria-hidden='true'>&times;</span>
                    </button>
                </div>");

            alertBanner.Replace("{bannerNo}", BannerNo);
            alertBanner.Replace("{bgColor}", bannerColor);
            alertBanner.Replace("{textColor}", textColor);
            alertBanner.Replace("{iconClass}", iconClass);
            alertBanner.Replace("{bannerTitle}", BannerTitle);
            alertBanner.Replace("{bannerMessage}", BannerMessage);
            alertBanner.Replace("{bannerClass}", BannerClass);
            // The close button is hidden only for the exact value "False"; any other value leaves
            // it visible.
            alertBanner.Replace("{bannerIsDismissible}", BannerIsDismissible == "False" ? "hidden" : "");

            // Appending a StringBuilder to a string calls its ToString.
            ltl.Text += alertBanner;

        }

        this.pnl_Banners.ContentTemplateContainer.Controls.Add(ltl);

        //hide non-persistent banners
        ScriptManager.RegisterStartupScript(
           this,
           this.GetType(),
           Guid.NewGuid().ToString(),
           "hideNonPersistentBanners();",
           true);

        //set banner click handler
        ScriptManager.RegisterStartupScript(
            this,
            this.GetType(),
            Guid.NewGuid().ToString(),
            "setBannerClickHandler();",
            true);

    }

    /// <summary>
    /// Asks the maintenance procedure about the per-request user; only the first row is read, as
    /// HTML (column 0) and script (column 1). When a row exists it sets IsMaintenance for the menu
    /// query and registers a startup call that shows the modal. The tuple returns both strings,
    /// which are empty when there are no rows.
    /// </summary>
    [WebMethod]
    public static Tuple<string, string> sub_CheckMaintenance()
    {
        string maintenanceHtml = "";
        string maintenanceJavascript = "";
        Page currentPage = (Page)HttpContext.Current.Handler;

        DataTable dt;

        string[] parm =
        {
            "UserNo"
        };

        string[] values = {
            UserNo
        };

        dt = PhoenixUtils.sub_StoredProcedure_DataTable("sys_Maintenance_Transaction", parm, values);

        if (dt.Rows.Count > 0)
        {
            maintenanceHtml = dt.Rows[0][0].ToString();
            maintenanceJavascript = dt.Rows[0][1].ToString();
            IsMaintenance = true;

            // JavaScriptStringEncode escapes quotes and control characters so each value stays
            // inside its single-quoted literal.
            ScriptManager.RegisterStartupScript(
               currentPage,
               typeof(Page),
               Guid.NewGuid().ToString(),
               "showMaintenanceModal('" + HttpUtility.JavaScriptStringEncode(maintenanceHtml) + "','" + HttpUtility.JavaScriptStringEncode(maintenanceJavascript) + "');",
               true);
        }

        return Tuple.Create(maintenanceHtml, maintenanceJavascript);
    }
}

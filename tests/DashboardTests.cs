/*
 * Checks the dashboard's navigation bar, app switching, access logging, banners and maintenance
 * mode by signing in through SiteClient and matching the returned HTML. Db is used alongside to
 * set up cases and to confirm writes. Tests that add or change rows undo them in finally blocks,
 * so a failed assert does not leave altered data behind for other tests. Page methods are called
 * directly with a JSON body, and their effect is then checked on a later page load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SAM3.Tests
{
    public class DashboardTests
    {
        [Fact]
        public void NavBarHoldsTheUsersSectionsPagesAndName()
        {
            var site = new SiteClient().SignIn(2);
            Assert.Contains("Bob Jones", site.Html);
            Assert.Contains("&nbsp;Audit", site.Html);
            Assert.Contains("&nbsp;Library", site.Html);
            // The menu link carries its menuNo, and its MenuTitle is URL-encoded with + for each
            // space.
            Assert.Contains("<a class='dropdown-item' menuNo=1 href='CM1018.aspx?MenuTitle=E2E+Audit+Transfer'>E2E Audit Transfer</a>", site.Html);
            Assert.Contains("href='Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit&MenuTitle=Control+Examples'", site.Html);
            Assert.Contains("<a class='nav-link' href='SessionClear.aspx'>Logout</a>", site.Html);
            // Bob has only SAM3 pages: the app is SAM3 and there is no app menu.
            Assert.Contains("<a class='navbar-brand'>SAM3</a>", site.Html);
            // Claim Audit Assignment is listed when the app is ACCLAIM, as the next test shows, so
            // its absence here shows that only SAM3 pages were listed.
            Assert.DoesNotContain("Claim Audit Assignment", site.Html);

            // A name holding markup must come back HTML-encoded in the navbar; the finally block
            // restores the seeded name so other tests still find Bob Jones.
            Db.Execute("UPDATE smart.sam_Master_UserList SET FullName = 'Bob <b>Jones</b>' WHERE UserNo = 2");
            try
            {
                Assert.Contains("<span class='nav-link active' href='#'>Bob &lt;b&gt;Jones&lt;/b&gt;</span>", new SiteClient().SignIn(2).Html);
            }
            finally
            {
                Db.Execute("UPDATE smart.sam_Master_UserList SET FullName = 'Bob Jones' WHERE UserNo = 2");
            }
        }

        [Fact]
        public void AppChoiceFollowsTheAppCookie()
        {
            var site = new SiteClient().SignIn(1);
            Assert.Contains("id='navbarDropdownMenuLink' data-toggle='dropdown' aria-haspopup='true' aria-expanded='false'>SAM3</a>", site.Html);
            Assert.Contains("E2E Audit Transfer", site.Html);

            // The page method only sets the app cookie. Its effect appears on the next dashboard
            // load, which lists ACCLAIM pages, drops SAM3's E2E Audit Transfer and keeps Control
            // Examples.
            site.PageMethod("DashboardPage.aspx/sub_SetCookies", "{\"app\":\"ACCLAIM\"}");
            site.Get("DashboardPage.aspx");

            Assert.Contains("data-toggle='dropdown' aria-haspopup='true' aria-expanded='false'>ACCLAIM</a>", site.Html);
            Assert.Contains("Claim Audit Assignment", site.Html);
            Assert.DoesNotContain("E2E Audit Transfer", site.Html);
            Assert.Contains("Control Examples", site.Html);
        }

        [Fact]
        public void LogAccessPageMethodWritesOneRow()
        {
            var site = new SiteClient().SignIn(1);
            // Counting before the call lets the test pass whatever earlier tests have already
            // logged.
            long before = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sys_AccessLog"));
            site.SetUserAgent("Mozilla/5.0 Firefox/115.0");
            site.PageMethod("DashboardPage.aspx/sub_LogAccess", "{\"userNo\":\"1\",\"menuTitle\":\"Assign Audit\"}");

            Assert.True(site.Last.IsSuccessStatusCode);
            Assert.Equal(before + 1, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sys_AccessLog")));
            // The newest row by AccessNo is the one just written; its Browser column reduces the
            // user agent Mozilla/5.0 Firefox/115.0 to Firefox : 115.
            var row = Db.Query("SELECT UserNo, MenuTitle, Browser FROM smart.sys_AccessLog ORDER BY AccessNo DESC").Rows[0];
            Assert.Equal("1|Assign Audit|Firefox : 115", row[0] + "|" + row[1] + "|" + row[2]);
        }

        [Fact]
        public void BannersShowTheirTypeColourAndClassesForTheChosenMenu()
        {
            // Adds a Red, persistent, dismissible banner tied to SAM3 menu 1. Until that menu is
            // chosen, the page shows only a non-persistent warning banner and not the new message.
            Db.Execute("INSERT INTO smart.sys_Banner (BannerTitle, BannerMessage, BannerType, IsPersistent, IsDismissible, App, MenuNo, IsActive) VALUES ('Outage', 'Audit pages are slow.', 'Red', 1, 1, 'SAM3', 1, 1)");
            try
            {
                var site = new SiteClient().SignIn(2);
                Assert.Contains("fade show bg-warning text-dark nonPersistentBanner'", site.Html);
                Assert.Contains("bi-exclamation-triangle-fill", site.Html);
                Assert.DoesNotContain("Audit pages are slow.", site.Html);
                Assert.Contains("hideNonPersistentBanners();", site.Html);
                Assert.Contains("setBannerClickHandler();", site.Html);

                // Posting hf_MenuNo 1 through btn_AddBanner chooses menu 1, after which the Red
                // banner renders with bg-danger, the persistentBanner class and the octagon icon.
                site.PostBack(new Dictionary<string, string> { { "hf_MenuNo", "1" } }, button: "btn_AddBanner");

                Assert.Contains("fade show bg-danger text-light persistentBanner'", site.Html);
                Assert.Contains("<strong>Outage</strong> Audit pages are slow.", site.Html);
                Assert.Contains("bi-exclamation-octagon", site.Html);
            }
            finally
            {
                Db.Execute("DELETE FROM smart.sys_Banner WHERE BannerTitle = 'Outage'");
            }
        }

        [Fact]
        public void MaintenanceWindowCallsShowMaintenanceModalAndLimitsTheMenu()
        {
            const string html = "<b class='warning'>Down at 6 PM</b>", script = "console.log('down')";
            // The window runs from an hour before now to an hour after, so the site is in
            // maintenance for the whole test.
            Db.Execute("INSERT INTO smart.sys_Maintenance (StartDate, EndDate, MaintenanceHtml, MaintenanceJavascript) VALUES (@s, @e, @html, @script)",
                "@s", DateTime.Now.AddHours(-1), "@e", DateTime.Now.AddHours(1), "@html", html, "@script", script);
            try
            {
                var site = new SiteClient().SignIn(1);
                // Both arguments are whole JavaScript string literals that read back as stored.
                var call = Regex.Match(site.Html, @"showMaintenanceModal\('((?:[^'\\]|\\.)*)','((?:[^'\\]|\\.)*)'\);");
                Assert.True(call.Success, "no showMaintenanceModal call with two string literals");
                Assert.Equal(html, Regex.Unescape(call.Groups[1].Value));
                Assert.Equal(script, Regex.Unescape(call.Groups[2].Value));
                // In maintenance, the menu loses its pages but keeps Logout.
                Assert.DoesNotContain("E2E Audit Transfer", site.Html);
                Assert.Contains("Logout", site.Html);

                // Requests in flight together each keep their own maintenance state.
                int fullMenus = 0;
                // Eight signed-in clients each load the dashboard 100 times on their own threads,
                // 800 loads in all. Any load showing E2E Audit Transfer increments the shared
                // counter through Interlocked, and the test requires zero such loads.
                var browsers = Enumerable.Range(0, 8).Select(i => new SiteClient().SignIn(1)).Select(browser => new Thread(() =>
                {
                    for (int i = 0; i < 100; i++)
                        if (browser.Get("DashboardPage.aspx").Contains("E2E Audit Transfer")) Interlocked.Increment(ref fullMenus);
                })).ToList();
                browsers.ForEach(browser => browser.Start());
                browsers.ForEach(browser => browser.Join());
                Assert.Equal(0, fullMenus);
            }
            finally
            {
                // Deleting every maintenance row ends the window, and the final assert shows that
                // a fresh sign-in then renders no modal call.
                Db.Execute("DELETE FROM smart.sys_Maintenance");
            }
            Assert.DoesNotContain("showMaintenanceModal('", new SiteClient().SignIn(1).Html);
        }
    }
}

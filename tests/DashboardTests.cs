using System;
using System.Collections.Generic;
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
            Assert.Contains("<a class='dropdown-item' menuNo=1 href='CM1018.aspx?MenuTitle=E2E Audit Transfer'>E2E Audit Transfer</a>", site.Html);
            Assert.Contains("href='Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit&MenuTitle=Control Examples'", site.Html);
            Assert.Contains("<a class='nav-link' href='SessionClear.aspx'>Logout</a>", site.Html);
            // Bob has only SAM3 pages: the app is SAM3 and there is no app menu.
            Assert.Contains("<a class='navbar-brand'>SAM3</a>", site.Html);
            Assert.DoesNotContain("Claim Audit Assignment", site.Html);
        }

        [Fact]
        public void AppChoiceFollowsTheAppCookie()
        {
            var site = new SiteClient().SignIn(1);
            Assert.Contains("id='navbarDropdownMenuLink' data-toggle='dropdown' aria-haspopup='true' aria-expanded='false'>SAM3</a>", site.Html);
            Assert.Contains("E2E Audit Transfer", site.Html);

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
            long before = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sys_AccessLog"));
            site.SetUserAgent("Mozilla/5.0 Firefox/115.0");
            site.PageMethod("DashboardPage.aspx/sub_LogAccess", "{\"userNo\":\"1\",\"menuTitle\":\"Assign Audit\"}");

            Assert.True(site.Last.IsSuccessStatusCode);
            Assert.Equal(before + 1, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sys_AccessLog")));
            var row = Db.Query("SELECT UserNo, MenuTitle, Browser FROM smart.sys_AccessLog ORDER BY AccessNo DESC").Rows[0];
            Assert.Equal("1|Assign Audit|Firefox : 115", row[0] + "|" + row[1] + "|" + row[2]);
        }

        [Fact]
        public void BannersShowTheirTypeColourAndClassesForTheChosenMenu()
        {
            Db.Execute("INSERT INTO smart.sys_Banner (BannerTitle, BannerMessage, BannerType, IsPersistent, IsDismissible, App, MenuNo, IsActive) VALUES ('Outage', 'Audit pages are slow.', 'Red', 1, 1, 'SAM3', 1, 1)");
            try
            {
                var site = new SiteClient().SignIn(2);
                Assert.Contains("fade show bg-warning text-dark nonPersistentBanner'", site.Html);
                Assert.Contains("bi-exclamation-triangle-fill", site.Html);
                Assert.DoesNotContain("Audit pages are slow.", site.Html);
                Assert.Contains("hideNonPersistentBanners();", site.Html);
                Assert.Contains("setBannerClickHandler();", site.Html);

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
            Db.Execute("INSERT INTO smart.sys_Maintenance (StartDate, EndDate, MaintenanceHtml, MaintenanceJavascript) VALUES (@s, @e, '<b>Down at 6 PM</b>', 'console.log(1)')",
                "@s", DateTime.Now.AddHours(-1), "@e", DateTime.Now.AddHours(1));
            try
            {
                var site = new SiteClient().SignIn(1);
                Assert.Contains("showMaintenanceModal('<b>Down at 6 PM</b>','console.log(1)');", site.Html);
                Assert.DoesNotContain("E2E Audit Transfer", site.Html);
                Assert.Contains("Logout", site.Html);
            }
            finally
            {
                Db.Execute("DELETE FROM smart.sys_Maintenance");
            }
            Assert.DoesNotContain("showMaintenanceModal('", new SiteClient().SignIn(1).Html);
        }
    }
}

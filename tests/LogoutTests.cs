/*
 * Checks the sign-out page for a signed-in user and for a visitor with no session. With a session,
 * exactly one journal row is added for user 2 with a logout time near now, the app cookie is
 * dropped, and the dashboard then redirects to the sign-in page. Without a session, the page still
 * answers 200 but shows no logout message and writes no row.
 */
using System;
using Xunit;

namespace SAM3.Tests
{
    public class LogoutTests
    {
        private static long JournalRows(int userNo)
        {
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam_Journal_ControlledActivity WHERE UserNo = @u", "@u", userNo));
        }

        [Fact]
        public void LogoutWritesJournalRowEndsSessionAndExpiresAppCookie()
        {
            var site = new SiteClient().SignIn(2);
            Assert.EndsWith("/DashboardPage.aspx", site.Path);
            Assert.NotNull(site.Cookies.GetCookies(new Uri(SiteClient.BaseUrl))["app"]);
            long before = JournalRows(2);

            site.Get("SessionClear.aspx");

            Assert.Contains("You have been logged out.", site.Html);
            Assert.Contains("sessionStorage.clear()", site.Html);
            Assert.Equal(before + 1, JournalRows(2));
            // Orders by JournalNo descending so the scalar reads the newest row, the one this
            // sign-out just wrote.
            var logout = (DateTime)Db.Scalar("SELECT DateLogout FROM smart.sam_Journal_ControlledActivity WHERE UserNo = 2 ORDER BY JournalNo DESC");
            Assert.True(Math.Abs((DateTime.Now - logout).TotalMinutes) < 5);
            Assert.Null(site.Cookies.GetCookies(new Uri(SiteClient.BaseUrl))["app"]);
            site.Get("DashboardPage.aspx");
            Assert.EndsWith("/CM1001.aspx", site.Path);
        }

        [Fact]
        public void LogoutWithoutSessionWritesNoRow()
        {
            // Counts every user's rows, since a visitor without a session has no user number to
            // filter on.
            long before = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam_Journal_ControlledActivity"));
            var site = new SiteClient();
            site.Get("SessionClear.aspx");
            Assert.Equal(200, (int)site.Last.StatusCode);
            Assert.DoesNotContain("You have been logged out.", site.Html);
            Assert.Equal(before, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam_Journal_ControlledActivity")));
        }
    }
}

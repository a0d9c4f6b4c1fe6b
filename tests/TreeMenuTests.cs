/*
 * Tests the menu tree: its node order, the redirect when there is no session, and what selecting a
 * node does. Selecting a page node answers with a script that points the parent's main frame at
 * that page. It also adds one access-log row with the user, the page and a browser name read from
 * the User-Agent. Selecting a section only expands it and logs nothing. SelectNode posts the
 * __doPostBack call behind a node's link text.
 */
using System;
using Xunit;

namespace SAM3.Tests
{
    public class TreeMenuTests
    {
        private static long LogRows()
        {
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sys_AccessLog"));
        }

        private static SiteClient SelectNode(SiteClient site, string text)
        {
            var link = site.PostBackLink(text);
            site.PostBack(target: link[0], argument: link[1]);
            return site;
        }

        [Fact]
        public void TreeHasTheRootThenSectionsThenPages()
        {
            var site = new SiteClient().SignIn(2);
            site.Get("sam.aspx");
            Assert.Contains("src=\"CM1002.aspx\"", site.Html);
            Assert.Contains("id=\"iframe_Main\"", site.Html);

            site.Get("CM1002.aspx");
            // Node ids nest by position: tv_Menu_0 is the root, tv_Menu_0_0 its first section, and
            // tv_Menu_0_0_1 that section's second page.
            Assert.Equal("SAM3", site.Text("tv_Menu_0_txt"));
            Assert.Equal("Audit", site.Text("tv_Menu_0_0_txt"));
            Assert.Equal("E2E Audit Transfer", site.Text("tv_Menu_0_0_0_txt"));
            Assert.Equal("Assign Audit", site.Text("tv_Menu_0_0_1_txt"));
            Assert.Equal("Library", site.Text("tv_Menu_0_1_txt"));
            Assert.Equal("Control Examples", site.Text("tv_Menu_0_1_0_txt"));
            Assert.Equal("Logout", site.Text("tv_Menu_0_2_txt"));
        }

        [Fact]
        public void WithoutSessionTheTreeSendsToSignIn()
        {
            var site = new SiteClient();
            site.Get("CM1002.aspx");
            Assert.EndsWith("/CM1001.aspx", site.Path);
        }

        [Fact]
        public void SelectingAPageLoadsItInTheMainFrameAndLogsIt()
        {
            var site = new SiteClient().SignIn(2);
            site.Get("CM1002.aspx");
            long before = LogRows();

            SelectNode(site, "Assign Audit");

            Assert.StartsWith("<script> parent.document.getElementById('iframe_Main').src='AssignAudit.aspx?MenuTitle=Assign Audit&dt=", site.Html);
            Assert.Equal(before + 1, LogRows());
            var row = Db.Query("SELECT UserNo, MenuTitle, Browser FROM smart.sys_AccessLog ORDER BY AccessNo DESC").Rows[0];
            // The logged title is the target without its dt parameter. The default agent string
            // gives a browser name and major version.
            Assert.Equal("2|AssignAudit.aspx?MenuTitle=Assign Audit|Chrome : 120", row[0] + "|" + row[1] + "|" + row[2]);
        }

        [Fact]
        public void BrowserNameComesFromTheUserAgent()
        {
            var site = new SiteClient().SignIn(2);
            // A Trident agent carrying rv:11.0 is logged with version 11.
            site.SetUserAgent("Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko");
            site.Get("CM1002.aspx");
            SelectNode(site, "Logout");
            Assert.Equal("Internet Explorer : 11", Db.Scalar("SELECT Browser FROM smart.sys_AccessLog ORDER BY AccessNo DESC"));

            // "rv" without a colon, as in "server", names no browser.
            site.SetUserAgent("Uptime server monitor");
            site.Get("CM1002.aspx");
            SelectNode(site, "Logout");
            Assert.Contains("src='SessionClear.aspx?MenuTitle=Logout&dt=", site.Html);
            // With no browser recognised the logged Browser is blank, yet the Logout node still
            // points the frame at SessionClear.aspx.
            Assert.Equal("", Db.Scalar("SELECT Browser FROM smart.sys_AccessLog ORDER BY AccessNo DESC"));
        }

        [Fact]
        public void SelectingASectionTogglesItAndLogsNothing()
        {
            var site = new SiteClient().SignIn(2);
            site.Get("CM1002.aspx");
            // Sections start collapsed. The section's child span turns from display:none to
            // display:block once it is selected.
            Assert.Contains("<span id=\"tv_Menu_0_1\" style=\"display:none;\">", site.Html);
            long before = LogRows();

            SelectNode(site, "Library");

            Assert.Contains("<span id=\"tv_Menu_0_1\" style=\"display:block;\">", site.Html);
            // No frame script comes back, so the response is the tree page itself.
            Assert.DoesNotContain("iframe_Main", site.Html);
            Assert.Equal(before, LogRows());
        }
    }
}

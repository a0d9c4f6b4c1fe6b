/*
 * Tests the audit transfer page. A search by month and platform is followed by choosing a
 * location, then a buddy group, then typing counts into per-member boxes. Waiting counts
 * unassigned audits for platform 1 and location 1 in the searched month. The main test checks that
 * this count drops by exactly the number typed, user 2 gains that many, and user 3 is unchanged.
 * The second test adds a non-numeric platform code to make the search fail and checks the error
 * label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SAM3.Tests
{
    public class TransferTests
    {
        private static long Waiting()
        {
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam3_E2E_Audit WHERE ReportMonth = '2026-11' AND PlatformNo = 1 AND TransferByLocationNo = 1 AND AuditorNo IS NULL"));
        }

        private static SiteClient Search(string platform)
        {
            var site = new SiteClient().SignIn(1);
            // The MenuTitle query value becomes the page's title label, checked below.
            site.Get("CM1018.aspx?MenuTitle=E2E Audit Transfer");
            site.PostBack(new Dictionary<string, string> { { "dd_Month", "2026-11" }, { "cldd_PlatformNo", platform } }, button: "bt_Search");
            return site;
        }

        [Fact]
        public void TransferMovesAuditsForFilledRowsOnly()
        {
            long waiting = Waiting();
            long bobs = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam3_E2E_Audit WHERE AuditorNo = 2 AND ReportMonth = '2026-11' AND PlatformNo = 1"));
            long carols = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam3_E2E_Audit WHERE AuditorNo = 3"));
            var site = Search("1");
            Assert.Equal("E2E Audit Transfer", site.Text("lbl_MenuTitle"));
            Assert.Contains("<td>Chicago Claims Center</td><td>" + waiting + "</td>", site.Html);

            var select = site.PostBackLink("Select");
            site.PostBack(target: select[0], argument: select[1]);
            Assert.Equal("Chicago Claims Center", site.Text("lbl_TrasnferByLocationTitle"));
            Assert.Contains("<option selected=\"selected\" value=\"-- Select Buddy Group --\">", site.Html);
            Assert.Contains("<option value=\"10\">Chicago Team A</option>", site.Html);

            // Choosing the buddy group posts back with it as event target, which lists its members
            // with one transfer box each.
            site.PostBack(new Dictionary<string, string> { { "ddl_BuddyGroup", "10" } }, target: "ddl_BuddyGroup");
            var boxes = Regex.Matches(site.Html, "name=\"([^\"]*AuditsTransfer)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(2, boxes.Count);
            Assert.Contains("<td>2</td><td>Bob Jones</td>", site.Html);

            // The first box gets 2 and the second only a space, so only the first member, user 2,
            // receives audits and the blank entry moves nothing.
            site.PostBack(new Dictionary<string, string> { { boxes[0], "2" }, { boxes[1], " " } }, button: "bt_Transfer");

            Assert.Equal(" 2 audit(s) transferred to Bob Jones - Audits Transfered Successfully", site.Text("lbl_Result"));
            Assert.Equal(waiting - 2, Waiting());
            Assert.Equal(bobs + 2, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam3_E2E_Audit WHERE AuditorNo = 2 AND ReportMonth = '2026-11' AND PlatformNo = 1")));
            Assert.Equal(carols, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.sam3_E2E_Audit WHERE AuditorNo = 3")));
            Assert.Contains("<td>Chicago Claims Center</td><td>" + (waiting - 2) + "</td>", site.Html);
        }

        [Fact]
        public void SearchErrorNamesItsHandler()
        {
            // Adds a platform coded X. The finally removes it even when an assert fails, so no
            // other test sees it.
            Db.Execute("INSERT INTO smart.sam_System_CodeList (LookUpCategory, LookupCode, LookupTitle, Status) VALUES ('Platform', 'X', 'Legacy', 1)");
            try
            {
                var site = Search("X");
                // The message starts with the handler's name, followed by the database error text.
                Assert.StartsWith("bt_Search_Command:", site.Text("lbl_ErrorMessage"));
                Assert.Contains("Error converting data type nvarchar to int", site.Text("lbl_ErrorMessage"));
            }
            finally
            {
                Db.Execute("DELETE FROM smart.sam_System_CodeList WHERE LookupCode = 'X'");
            }
        }
    }
}

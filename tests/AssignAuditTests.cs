/*
 * Drives the Assign Audit page through a signed-in SiteClient and checks both the rendered HTML
 * and the claim rows in the database. The Search helper opens the page as user 1, fills the sample
 * type, month and claim filters, and clicks the search button, so each test starts from a fresh
 * result page. Tests that change claim data either set it up first or remove it in a finally
 * block, so a run does not depend on what an earlier run left.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace SAM3.Tests
{
    public class AssignAuditTests
    {
        /// <summary>
        /// claimId defaults to empty, which leaves the claim filter off: a search for type 1 and
        /// 2026-11 without it lists both C1001 and C1003.
        /// </summary>
        private static SiteClient Search(string sampleType, string month, string claimId = "")
        {
            var site = new SiteClient().SignIn(1);
            site.Get("AssignAudit.aspx?MenuTitle=Assign Audit");
            site.PostBack(new Dictionary<string, string> { { "cldd_SampleType", sampleType }, { "dd_Month", month }, { "tb_ClaimID", claimId } }, button: "bt_Search");
            return site;
        }

        [Fact]
        public void SearchListsMatchingClaimsAndRemembersTheChoiceInCookies()
        {
            var site = Search("1", "2026-11");
            Assert.Equal("Assign Audit", site.Text("lbl_MenuTitle"));
            Assert.Contains(">C1001</a>", site.Html);
            Assert.Contains(">C1003</a>", site.Html);
            Assert.DoesNotContain(">C1004</a>", site.Html);
            // The link script passes the claim's unique number, 1001, not the shown id C1001, and
            // the quotes come back HTML-encoded as &#39;.
            Assert.Contains("ShowClaimAuditInfo(&#39;1001&#39;); return false;", site.Html);
            Assert.Contains("<th scope=\"col\">Claim No</th>", site.Html);

            site.PostBack(new Dictionary<string, string> { { "cldd_SampleType", "2" }, { "dd_Month", "2026-11" }, { "tb_ClaimID", "" } }, button: "bt_Search");
            Assert.Contains(">C1004</a>", site.Html);
            Assert.DoesNotContain(">C1001</a>", site.Html);

            // Reopening the page without posting still shows sample type 2 as chosen, so the last
            // search's choice is read back rather than taken from this request.
            site.Get("AssignAudit.aspx?MenuTitle=Assign Audit");
            Assert.Contains("<option selected=\"selected\" value=\"2\">Targeted</option>", site.Html);
        }

        [Fact]
        public void MoreThan100MatchesAsksToRefineTheSearch()
        {
            // Adds 101 claims numbered 900000 to 900100 with ids Z0 to Z100, which puts a type 2,
            // 2026-10 search one row past the limit of 100.
            for (int i = 0; i < 101; i++)
                Db.Execute("INSERT INTO smart.sam3_Claim (UniqueClaimNo, ClaimID, SampleTypeNo, ReportMonth, GroupNo) VALUES (@n, @id, 2, '2026-10', 10)", "@n", 900000 + i, "@id", "Z" + i);
            try
            {
                Assert.Equal("Refine the search criteria. Your search returned more than 100 results.", Search("2", "2026-10").Text("lbl_MoreThan100"));
                // No other inserted id contains Z100, so the filtered search stays under the limit
                // and the warning label holds a single space.
                Assert.Equal(" ", Search("2", "2026-10", "Z100").Text("lbl_MoreThan100"));
            }
            finally
            {
                // Removes the whole 900000 range whether or not the asserts passed, so later
                // searches see only the seeded claims.
                Db.Execute("DELETE FROM smart.sam3_Claim WHERE UniqueClaimNo >= 900000");
            }
        }

        [Fact]
        public void SelectedClaimShowsItsHeaderAndItsAuditorIsReassigned()
        {
            // Clearing the auditor first makes the claim unassigned on every run, since a passing
            // run leaves it set to 3.
            Db.Execute("UPDATE smart.sam3_Claim SET AuditorNo = NULL WHERE UniqueClaimNo = 1003");
            var site = Search("1", "2026-11", "C1003");
            // PostBackLink yields the Select link's event target and argument, which are posted
            // back to open that claim.
            var select = site.PostBackLink("Select");
            site.PostBack(target: select[0], argument: select[1]);

            Assert.Contains("Claim <b>C1003</b> | Random | 2026-11 |", site.Html);
            Assert.Contains("Member Richard Roe", site.Html);
            Assert.Matches("cldd_AuditorList\">\\s*<option value=\"-1\">-- Select Auditor --</option>", site.Html);
            Assert.Contains("<option value=\"3\">Carol White</option>", site.Html);
            // The dropdown's form name carries its container prefix, so it is read from the page
            // in order to post a value under the exact field name.
            var list = System.Text.RegularExpressions.Regex.Match(site.Html, "name=\"([^\"]*cldd_AuditorList)\"").Groups[1].Value;

            // Posting without choosing an auditor shows the validator's asterisk and leaves
            // AuditorNo NULL.
            site.PostBack(button: "bt_UpdateAuditor");
            Assert.Contains(">*</span>", site.Html);
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT AuditorNo FROM smart.sam3_Claim WHERE UniqueClaimNo = 1003"));

            site.PostBack(new Dictionary<string, string> { { list, "3" } }, button: "bt_UpdateAuditor");
            Assert.Equal(3L, Convert.ToInt64(Db.Scalar("SELECT AuditorNo FROM smart.sam3_Claim WHERE UniqueClaimNo = 1003")));
            // Once the claim is assigned, the list gives way to the auditor's name and the update
            // button is rendered disabled.
            Assert.DoesNotContain("cldd_AuditorList", site.Html);
            Assert.Contains("<td>Carol White</td>", site.Html);
            Assert.Contains("disabled=\"disabled\"", System.Text.RegularExpressions.Regex.Match(site.Html, "<input[^>]*bt_UpdateAuditor[^>]*>").Value);
        }
    }
}

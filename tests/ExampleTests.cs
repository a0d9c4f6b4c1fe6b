/*
 * Exercises the Example page's controls, grid footer, exports, validators, row search, mail and
 * SQL error reporting. Open signs in as user 1 and loads the page with fixed query values; tests
 * call it again before each further export because an export response replaces the client's HTML
 * with the file. Options turns a rendered select into value=text strings for exact comparison.
 * Xlsx unpacks an exported workbook so that its cell text and first row can be matched as XML.
 * Expected figures are either seeded values written into the asserts or results of Db queries run
 * alongside the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace SAM3.Tests
{
    public class ExampleTests
    {
        private const string ExamplePage = "Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit";

        private static SiteClient Open()
        {
            var site = new SiteClient().SignIn(1);
            site.Get(ExamplePage);
            return site;
        }

        private static List<string> Options(string html, string id)
        {
            // Takes the inner HTML of the select with the given id; Singleline lets the lazy match
            // cross the line breaks between options.
            var list = Regex.Match(html, "<select[^>]*id=\"" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            // The pattern needs value to be the option's last attribute, so <option
            // selected="selected" value="E">East< gives E=East.
            return Regex.Matches(list, "<option[^>]*value=\"([^\"]*)\">([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).ToList();
        }

        private static string Xlsx(byte[] file)
        {
            // Shared strings hold the text of string cells and sheet1 holds the cell layout, so
            // both parts are joined into one string for the Contains and row checks.
            using (var zip = new ZipArchive(new MemoryStream(file)))
            using (var reader = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()))
                return reader.ReadToEnd() + new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd();
        }

        [Fact]
        public void EveryControlIsFilledFromTheDatabase()
        {
            var site = Open();
            // The Refresh header sends the browser to p10_Timeout.aspx after the given number of
            // seconds.
            Assert.Equal("1195;URL=p10_Timeout.aspx", string.Join("", site.Last.Headers.GetValues("Refresh")));
            Assert.Equal(new[] { "0=-- Select All --", "-1=-- Select Region --", "E=East", "W=West" }, Options(site.Html, "cldd_Region"));
            Assert.Contains("value=\"1\" /><label for=\"clrbl_SampleType_0\">Random</label>", site.Html);
            Assert.DoesNotContain(">Retired<", site.Html);
            Assert.Contains("<label for=\"clcbl_Platform_1\">QNXT</label>", site.Html);
            Assert.Equal(new[] { "-1=-- Select User --", "1=Alice Smith", "2=Bob Jones", "3=Carol White" }, Options(site.Html, "ddl_User"));
            // Priority options render in the order 3, 2, 1, 4, while the priority radio list has
            // no item at index 3.
            Assert.Equal(new[] { "3=High", "2=Medium", "1=Low", "4=Obsolete" }, Options(site.Html, "p10dd_Priority"));
            Assert.DoesNotContain("<label for=\"p10rb_Priority_3\">", site.Html);
            // The sample auditor list holds Bob and Carol but not Alice.
            Assert.Equal(new[] { "2=Bob Jones", "3=Carol White" }, Options(site.Html, "sa_Auditor"));
            Assert.Contains("<label for=\"pbc_Employee_1\">Eve Green</label>", site.Html);
            Assert.DoesNotContain("Frank Black", site.Html);
            Assert.Contains("Labels keep line breaks:<br>this is the second line.", site.Html);
            Assert.Equal(new[] { "1=Facets", "2=QNXT" }, Options(site.Html, "dd_Codes"));
            Assert.Contains("<option value=\"3\">High</option>", Regex.Match(site.Html, "<select[^>]*lb_Numbers.*?</select>", RegexOptions.Singleline).Value);
            // The details view renders each field as a name cell and a value cell.
            Assert.Contains("<td>EmailAddress</td><td>alice.smith@example.com</td>", site.Html);
        }

        [Fact]
        public void GridFooterTotalsAveragesHidesZeroAndShowsHeaderTips()
        {
            // Reassigns audits 6 and 7 to user 3 before the page is built; the expected footer is
            // then computed from the same tables rather than fixed.
            Db.Execute("UPDATE smart.sam3_E2E_Audit SET AuditorNo = 3 WHERE AuditNo IN (6, 7)");
            var site = Open();
            // Counts audits and claims for each user, then takes the audit total, the average
            // claim count and the sum of amounts over claims that have an auditor.
            var summary = Db.Query("SELECT SUM(Audits), AVG(Claims), (SELECT SUM(ClaimAmount) FROM smart.sam3_Claim WHERE AuditorNo IS NOT NULL) FROM (SELECT (SELECT COUNT(*) FROM smart.sam3_E2E_Audit a WHERE a.AuditorNo = u.UserNo) AS Audits, (SELECT COUNT(*) FROM smart.sam3_Claim c WHERE c.AuditorNo = u.UserNo) AS Claims FROM smart.sam_Master_UserList u)").Rows[0];
            string average = Math.Round(Convert.ToDecimal(summary[1]), 2).ToString();
            // Takes the last row of the table that ends just before the div holding dv_Auditor,
            // which is the grid's footer, and collects its cells. The negative lookahead keeps the
            // match from starting in an earlier row.
            var footer = Regex.Matches(Regex.Match(site.Html, "<tr[^>]*>(?:(?!<tr).)*?</tr>\\s*</table>\\s*</div>\\s*<div>\\s*<table[^>]*id=\"dv_Auditor\"", RegexOptions.Singleline).Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // Amounts shown with group separators, such as 1,295.50, count towards the total.
            string amount = Convert.ToDecimal(summary[2]).ToString("0.00");
            // Expected footer: a blank name cell, the audit total, the average rounded to 2
            // places, an empty cell, the same average again, and the amount with two decimals.
            Assert.Equal(new[] { "&nbsp;", summary[0].ToString(), average, "", average, amount }, footer.Take(6));
            Assert.Contains("<th title=\"Auditor&#39;s full name\" scope=\"col\">Auditor</th>", site.Html);
            Assert.Contains("<th title=\"Claims as links\" scope=\"col\">Claims</th>", site.Html);
        }

        [Fact]
        public void GridAndDetailsExportAsXlsx()
        {
            var site = Open();
            // The first View in Excel link on the page exports the summary grid as
            // AuditorSummary.xlsx.
            var link = site.PostBackLink("View in Excel");
            site.PostBack(target: link[0], argument: link[1]);
            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", site.Last.Content.Headers.ContentType.MediaType);
            Assert.Contains("filename=AuditorSummary.xlsx", string.Join("", site.Last.Content.Headers.GetValues("Content-Disposition")));
            var sheet = Xlsx(site.Last.Content.ReadAsByteArrayAsync().Result);
            Assert.Contains("<t>Alice Smith</t>", sheet);
            // Both columns headed "Claims" are in the sheet, beside Auditor, Audits, Errors and Amount.
            Assert.Equal(6, Regex.Matches(Regex.Match(sheet, "<row r=\"1\".*?</row>").Value, "<c ").Count);

            // A fresh page is loaded because the previous response was the workbook.
            site = Open();
            var details = Regex.Match(site.Html, "id=\"dv_Auditor\".*?</table>", RegexOptions.Singleline).Value;
            // Passing the dv_Auditor fragment makes PostBackLink pick the details view's own View
            // in Excel link rather than the grid's.
            link = site.PostBackLink("View in Excel", details);
            site.PostBack(target: link[0], argument: link[1]);
            Assert.Contains("filename=Auditor.xlsx", string.Join("", site.Last.Content.Headers.GetValues("Content-Disposition")));
            sheet = Xlsx(site.Last.Content.ReadAsByteArrayAsync().Result);
            Assert.Contains("<t>EmailAddress</t>", sheet);
            Assert.Contains("<t>alice.smith@example.com</t>", sheet);
            // A templated row whose radio list has nothing chosen exports with an empty value.
            Assert.Contains("<t>Reviewed</t>", sheet);
        }

        [Fact]
        public void GridAndPanelExportAsXlsAndDoc()
        {
            var site = Open();
            // The grid is returned as HTML under the Excel media type, so site.Html holds the
            // table with its formatted cells, such as $1250.5 and 73.4%.
            site.PostBack(button: "bt_GridToExcel");
            Assert.Equal("application/vnd.ms-excel", site.Last.Content.Headers.ContentType.MediaType);
            Assert.Equal("ClaimFigures.xls", site.Last.Content.Headers.ContentDisposition.FileName);
            Assert.Contains("<td>C1001</td><td>$1250.5</td><td>73.4%</td>", site.Html);

            site = Open();
            // The page export holds the heading and the panel fields as well as the grid rows.
            site.PostBack(button: "bt_PageToExcel");
            Assert.Equal("ClaimFigures.xls", site.Last.Content.Headers.ContentDisposition.FileName);
            Assert.Contains("Claim figures", site.Html);
            // The radio list with nothing chosen leaves no text and no input.
            Assert.Matches("Reviewed:\\s*</div>", site.Html);
            Assert.Contains("<td>C1002</td>", site.Html);

            site = Open();
            site.PostBack(button: "bt_PageToWord");
            Assert.Equal("application/vnd.ms-word", site.Last.Content.Headers.ContentType.MediaType);
            Assert.Equal("ClaimFigures.doc", site.Last.Content.Headers.ContentDisposition.FileName);
            Assert.Contains("mso-page-orientation:landscape;", site.Html);
            // The Word export declares landscape orientation and wraps the grid in the Section1
            // div; newlines are removed so that .* can span the body.
            Assert.Matches("<div class=Section1>.*<td>C1003</td>.*</div></body>", site.Html.Replace("\n", ""));
        }

        [Fact]
        public void GridExportHoldsTheTableAloneWhileThePageIsStillLoading()
        {
            var site = Open();
            // The signed-in client's cookies are copied into each helper client, so the helper
            // requests share its session.
            var cookies = site.Cookies.GetCookies(new Uri(SiteClient.BaseUrl));
            // Twelve rounds race the page's own follow-up requests against the grid export. Each
            // round's response must be the table alone, from the opening <table to the closing
            // </table>.
            for (int i = 0; i < 12; i++)
            {
                // What a browser still fetches for the page just opened: its Q to SME frame and the site's icon.
                string frame = HttpUtility.HtmlDecode(Regex.Match(site.Html, "src=\"(TFK_SMEQA_PopUp[^\"]*)\"").Groups[1].Value);
                var loading = new[] { frame, "favicon.ico" }.Select(path => Task.Run(() =>
                {
                    var browser = new SiteClient();
                    browser.Cookies.Add(cookies);
                    return browser.Get(path);
                })).ToArray();
                site.PostBack(button: "bt_GridToExcel");
                // Waiting for the helper requests before asserting keeps them from overlapping the
                // next round.
                Task.WaitAll(loading);
                Assert.Matches("^<table[^>]*>(?s:.*)</table>$", site.Html.Trim());
                // Reloading gives the next round a fresh frame address and form state.
                site.Get(ExamplePage);
            }
        }

        [Fact]
        public void CountTotalSumsCurrencyAndPercentages()
        {
            var site = Open();
            site.PostBack(button: "bt_CountTotal");
            // Whitespace before tags is collapsed so the total row compares as one string: a blank
            // label, the currency total $1703.75, 100% and the plain sum.
            Assert.Contains("<td>&nbsp;</td><td>$1703.75</td><td>100%</td><td>1703.75</td>", Regex.Replace(site.Html, "\\s+<", "<"));
        }

        [Fact]
        public void DatesAreAcceptedOnlyInTheirExactForm()
        {
            var site = Open();
            var button = Regex.Match(site.Html, "<input[^>]*id=\"bt_CheckDates\"[^>]*>").Value;
            // The button runs the Dates validation group on the client, asks for confirmation and
            // disables itself only when confirmed; inside the attribute, its quotes are
            // HTML-encoded.
            Assert.Contains("if(Page_ClientValidate(&#39;Dates&#39;)){if(confirm(&#39;Check the dates?&#39;)){this.disabled = true;}else{return false}}", button);
            Assert.Contains("input.disabled = true", site.Html);

            // A zero-padded month and day and a 24-hour time pass both validators.
            site.PostBack(new Dictionary<string, string> { { "tb_Date", "03/07/2024" }, { "tb_DateTime", "03/07/2024 14:05" } }, target: "bt_CheckDates");
            Assert.Equal("Dates accepted.", site.Text("lbl_Dates"));

            // Unpadded 3/7/2024 and the 12-hour 2:05 PM both fail, and each validator names the
            // format it requires.
            site.PostBack(new Dictionary<string, string> { { "tb_Date", "3/7/2024" }, { "tb_DateTime", "03/07/2024 2:05 PM" } }, target: "bt_CheckDates");
            Assert.Equal("Dates refused.", site.Text("lbl_Dates"));
            Assert.Matches("id=\"cv_Date\"[^>]*>Use MM/dd/yyyy<", site.Html);
            Assert.Matches("id=\"cv_DateTime\"[^>]*>Use MM/dd/yyyy HH:mm<", site.Html);
        }

        [Fact]
        public void FindingARowSelectsItOnItsPageOrSaysItIsAbsent()
        {
            var site = Open();
            site.PostBack(new Dictionary<string, string> { { "tb_Find", "C1003" } }, button: "bt_Find");
            // C1003 is the first row of grid page 2; the grid moves to that page and paints the
            // row yellow.
            Assert.Equal("Page 2, row 1.", site.Text("lbl_Find"));
            Assert.Matches("<tr style=\"background-color:Yellow;\">\\s*<td>\\s*<a[^>]*>C1003</a>", site.Html);

            site.PostBack(new Dictionary<string, string> { { "tb_Find", "C9999" } }, button: "bt_Find");
            Assert.Equal("Not found.", site.Text("lbl_Find"));
        }

        [Fact]
        public void MailGoesToTheUsersAddressOrElseToTheSenderWithCopyAndFooter()
        {
            var site = Open();
            Func<string, string> send = userNo =>
            {
                // Files already in the pickup folder are listed first, so the one new file after
                // the post is this message; Single fails if none or several appear.
                var before = Directory.GetFiles("/tmp/sam3-mail/new");
                site.PostBack(new Dictionary<string, string> { { "tb_MailUserNo", userNo } }, button: "bt_SendMail");
                Assert.Equal("Mail sent.", site.Text("lbl_Mail"));
                string mail = File.ReadAllText(Directory.GetFiles("/tmp/sam3-mail/new").Except(before).Single());
                Assert.Matches("(?m)^Cc: .*alice.smith@example.com", mail);
                // Quoted-printable soft line breaks, an = at a line's end, are removed so that a
                // footer wrapped across lines still matches.
                Assert.Contains("Please do not respond to this e-mail message", mail.Replace("=\r\n", "").Replace("=\n", ""));
                return mail;
            };

            // User 2 has an address, so the mail goes to bob.jones with the plain subject.
            string toUser = send("2");
            Assert.Matches("(?m)^To: .*bob.jones@example.com", toUser);
            Assert.Contains("Subject: SAM3 example", toUser);

            // User 99 has no address: the mail goes to web.config's sender, flagged in the subject.
            string toSender = send("99");
            Assert.Matches("(?m)^To: .*sam3@example.com", toSender);
            Assert.Contains("Subject: [Receiver Email Address Not Found] SAM3 example", toSender);
        }

        [Fact]
        public void SqlErrorNamesTheProcedureAndItsParameters()
        {
            var site = Open();
            // The label lists the stored procedure, each parameter in order with its value, and
            // then the server's message about the unknown @Bogus.
            site.PostBack(button: "bt_SqlError");
            string text = site.Text("lbl_SqlError");
            Assert.Contains("Stored Procedure: [smart].example_AuditorDetail", text);
            Assert.Contains("Parameter 1: @UserNo = 1", text);
            Assert.Contains("Parameter 2: @Bogus = x", text);
            Assert.Contains("@Bogus is not a parameter for procedure smart.example_AuditorDetail.", text);
        }
    }
}

/*
 * Exercises the SME question control on the example page and its popup for claim C1001. Questions
 * counts top-level questions for stage 1 and job group 1, and the control's label is compared with
 * it. One test gives the popup client the example client's cookies so both share a session, then
 * asks, replies and closes, and checks the count rises by one. Other tests cover a file download
 * and which stage and mode pairs offer a new question.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace SAM3.Tests
{
    public class SmeTests
    {
        private const string Popup = "TFK_SMEQA_PopUp.aspx?UC=C1001&AS=1&JGN=1&VM=Edit";

        private static long Questions()
        {
            // ParentQANo IS NULL keeps replies out of the count.
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM smart.tfk_SMEQA WHERE UniqueClaimNo = 'C1001' AND AuditStageNo = 1 AND JobGroupNo = 1 AND ParentQANo IS NULL"));
        }

        [Fact]
        public void ControlShowsTheCountAndPointsThePopupAtTheClaim()
        {
            var site = new SiteClient().SignIn(1);
            site.Get("Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit");
            Assert.Equal("Q to SME (" + Questions() + ")", site.Text("uc_SMEQA_lbt_QuestionToSME"));
            Assert.Contains("src=\"TFK_SMEQA_PopUp.aspx?UC=C1001&amp;AS=1&amp;JGN=1&amp;VM=Edit\"", site.Html);
            Assert.Contains("p.style.display='none';", site.Html);

            // Other query strings change the popup link: here it carries JGN=2, view mode and a
            // zero count, and JT=7 below yields JGN=7.
            site.Get("Example.aspx?UC=C1001&AS=2&JT=21&VM=View");
            Assert.Contains("src=\"TFK_SMEQA_PopUp.aspx?UC=C1001&amp;AS=2&amp;JGN=2&amp;VM=View\"", site.Html);
            Assert.Equal("Q to SME (0)", site.Text("uc_SMEQA_lbt_QuestionToSME"));
            site.Get("Example.aspx?UC=C1001&AS=1&JT=7&VM=Edit");
            Assert.Contains("JGN=7&amp;", site.Html);
        }

        [Fact]
        public void AskingAndReplyingStoresBothAndCloseRaisesTheCount()
        {
            long before = Questions();
            // Ticks make the title unique, so the query below finds exactly this run's question.
            string title = "Modifier " + DateTime.Now.Ticks;
            var example = new SiteClient().SignIn(2);
            example.Get("Example.aspx?UC=C1001&AS=1&JT=20&VM=Edit");
            var popup = new SiteClient();
            // The popup client starts with the example client's cookies, so both act in one
            // session, as a frame inside the page would.
            popup.Cookies.Add(example.Cookies.GetCookies(new Uri(SiteClient.BaseUrl)));
            popup.Get(Popup);
            Assert.Contains("Which fee schedule applies to this claim?", popup.Html);

            popup.PostBack(button: "bt_New");
            Assert.Contains("<option value=\"1\">Pricing</option>", popup.Html);
            Assert.Contains("pn_QAList');if(!p)return;p.style.display='none'", popup.Html);
            // Posting with the team list as event target reloads the user list for team 1, as the
            // next assert shows.
            popup.PostBack(new Dictionary<string, string> { { "lb_Team", "1" } }, target: "lb_Team");
            Assert.Contains("<option value=\"3\">Carol White</option>", popup.Html);
            popup.PostBack(new Dictionary<string, string> { { "lb_UserName", "3" }, { "tb_Title", title }, { "tb_Comments", "Is it billable here?" } }, button: "bt_SubmitNewQuestion");

            var asked = Db.Query("SELECT QANo, TeamNo, ToUserNo, CreatedBy FROM smart.tfk_SMEQA WHERE Title = @t AND ParentQANo IS NULL AND UniqueClaimNo = 'C1001' AND AuditStageNo = 1 AND JobGroupNo = 1", "@t", title).Rows;
            Assert.Equal(1, asked.Count);
            // Team, recipient and author joined: team 1, user 3, asked by signed-in user 2.
            Assert.Equal("1|3|2", asked[0][1] + "|" + asked[0][2] + "|" + asked[0][3]);
            Assert.Contains("Is it billable here?", popup.Html);

            // Finds the Select link in the grid row whose title matches, capturing the gv_QAList
            // target and its Select$n argument.
            var select = Regex.Match(popup.Html, "__doPostBack\\(&#39;(gv_QAList)&#39;,&#39;(Select\\$\\d+)&#39;\\)\">Select</a></td><td>Question</td><td>" + title + "<");
            popup.PostBack(target: select.Groups[1].Value, argument: select.Groups[2].Value);
            popup.PostBack(button: "bt_Reply");
            Assert.Contains("value=\"" + title + "\"", Regex.Match(popup.Html, "<input[^>]*tb_ReplyTitle[^>]*>").Value);
            popup.PostBack(new Dictionary<string, string> { { "tb_ReplyComments", "Yes, " + title } }, button: "bt_SubmitReply");
            // The reply's ParentQANo must equal the question's QANo.
            Assert.Equal(Convert.ToInt64(asked[0][0]), Convert.ToInt64(Db.Scalar("SELECT ParentQANo FROM smart.tfk_SMEQA WHERE Comments = @c", "@c", "Yes, " + title)));

            popup.PostBack(button: "bt_Close");
            // Close answers with a script that clicks the parent page's close button. The test
            // makes that click itself with the example client.
            Assert.StartsWith("<script> parent.document.querySelector('[id$=bt_CloseSMEQA]').click(); </script>", popup.Html);
            // The button is posted under its control-prefixed name. The refreshed label then shows
            // one more question than before.
            example.PostBack(button: "uc_SMEQA$bt_CloseSMEQA");
            Assert.Equal("Q to SME (" + (before + 1) + ")", example.Text("uc_SMEQA_lbt_QuestionToSME"));
            Assert.Contains("p.style.display='none';", example.Html);
        }

        [Fact]
        public void SelectingAFileDownloadsItsBytesWithItsName()
        {
            var popup = new SiteClient().SignIn(1);
            popup.Get(Popup);
            var link = popup.PostBackLink("Download");
            popup.PostBack(target: link[0], argument: link[1]);
            // The file name comes from the Content-Disposition header, and the body is the file's
            // text.
            Assert.Equal("fee-schedule.txt", popup.Last.Content.Headers.ContentDisposition.FileName);
            Assert.Equal("Fee schedule", popup.Html);
        }

        [Fact]
        public void NewQuestionsAreOfferedOnlyInEditModeAtStagesOneTwoAndFour()
        {
            var popup = new SiteClient().SignIn(1);
            Assert.Contains("name=\"bt_New\"", popup.Get("TFK_SMEQA_PopUp.aspx?UC=C1001&AS=4&JGN=1&VM=Edit"));
            Assert.DoesNotContain("name=\"bt_New\"", popup.Get("TFK_SMEQA_PopUp.aspx?UC=C1001&AS=1&JGN=1&VM=View"));
            Assert.DoesNotContain("name=\"bt_New\"", popup.Get("TFK_SMEQA_PopUp.aspx?UC=C1001&AS=3&JGN=1&VM=Edit"));
        }
    }
}

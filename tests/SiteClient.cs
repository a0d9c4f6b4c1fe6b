/*
 * Drives the running site over HTTP for the tests and reads the database directly. SiteClient
 * keeps one cookie container across requests and follows 302s by hand. After each request it
 * stores the response in Last and the body in Html. PostBack rebuilds the form from that Html, so
 * it must come after a Get or another PostBack. Db opens a new connection per call. Test
 * parallelization is off for the assembly because the tests share one site and one database and
 * compare row counts before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SAM3.Tests
{
    /// <summary>A browser for the started site: keeps cookies and posts WebForms forms back.</summary>
    public class SiteClient
    {
        /// <summary>
        /// SAM_URL overrides the site root. Its trailing slash matters because paths are resolved
        /// with new Uri(base, path), which drops a last segment that has no slash.
        /// </summary>
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SAM_URL") ?? "http://127.0.0.1:8080/";
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient http;
        public HttpResponseMessage Last;
        public string Html;

        public SiteClient()
        {
            // Automatic redirects are off so Send sees each 302 and follows it itself, updating
            // Last and Html on each hop. The shared container carries the session cookie on every
            // request.
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.6099.71 Safari/537.36");
        }

        public void SetUserAgent(string userAgent)
        {
            // Removing and then adding without validation sends unusual agent strings exactly as
            // given instead of failing header parsing.
            http.DefaultRequestHeaders.Remove("User-Agent");
            http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        }

        /// <summary>Requests a page and follows redirects; Html holds the last answer.</summary>
        public string Get(string path, bool follow = true)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(BaseUrl), path)), follow);
        }

        private string Send(HttpRequestMessage request, bool follow)
        {
            Last = http.SendAsync(request).Result;
            Html = Last.Content.ReadAsStringAsync().Result;
            // Only 302 is followed. A relative Location is resolved against the request's URI, and
            // every hop is a GET, so a post answered by a redirect continues as a plain request.
            if (follow && (int)Last.StatusCode == 302)
                return Get(Last.Headers.Location.IsAbsoluteUri ? Last.Headers.Location.ToString() : new Uri(request.RequestUri, Last.Headers.Location).ToString());
            return Html;
        }

        /// <summary>Calls a page's [WebMethod] with a JSON body, as ASP.NET AJAX's PageMethods do.</summary>
        public string PageMethod(string path, string json)
        {
            // Sent with follow false, so Html holds the method's own reply.
            return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(BaseUrl), path))
            {
                Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json")
            }, false);
        }

        /// <summary>
        /// Path of the last request actually sent, which after redirects is the final page, e.g.
        /// /CM1001.aspx when a page sent the visitor to sign in.
        /// </summary>
        public string Path { get { return Last.RequestMessage.RequestUri.AbsolutePath; } }

        public SiteClient SignIn(int userNo)
        {
            // Loads the sign-in page first so PostBack has its form and hidden fields to send
            // back.
            Get("CM1001.aspx");
            PostBack(new Dictionary<string, string> { { "tb_UserNo", userNo.ToString() } }, button: "bt_SignIn");
            return this;
        }

        /// <summary>Posts the current page's form: its fields, the changes given, and the event or button.</summary>
        public string PostBack(Dictionary<string, string> changes = null, string target = "", string argument = "", string button = null, bool follow = true)
        {
            // Starts from every field the browser would send from the current Html, so hidden
            // state goes back unchanged.
            var fields = FormFields(Html);
            // Target and argument are always set, empty by default, overwriting whatever the
            // page's hidden fields held.
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            if (changes != null) foreach (var c in changes) fields[c.Key] = c.Value;
            if (button != null)
            {
                // The button goes under its name with its value attribute, as a clicked submit
                // does. FormFields skips submits, so only this one is sent.
                var input = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>").Value;
                fields[button] = HttpUtility.HtmlDecode(Attribute(input, "value") ?? "");
            }
            // The first form tag's decoded action is resolved against the last request's URI.
            var action = HttpUtility.HtmlDecode(Attribute(Regex.Match(Html, "<form[^>]*>").Value, "action"));
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Last.RequestMessage.RequestUri, action))
            {
                Content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value)))
            };
            return Send(request, follow);
        }

        /// <summary>What a browser sends for the form: text and hidden inputs, checked boxes, chosen options, text areas.</summary>
        public static Dictionary<string, string> FormFields(string html)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attribute(m.Value, "name"), type = (Attribute(m.Value, "type") ?? "text").ToLower();
                if (name == null || type == "submit" || type == "image" || type == "button") continue;
                // Unchecked boxes and radios are left out. The only test is whether the tag text
                // contains "checked".
                if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
                // A checked box with no value sends "on". A later input with the same name
                // replaces an earlier one.
                fields[name] = HttpUtility.HtmlDecode(Attribute(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var options = Regex.Matches(m.Groups[2].Value, "<option\\b([^>]*)>", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                // The first option marked selected wins. With none, a dropdown falls back to its
                // first option, but a select with a size attribute sends nothing.
                var chosen = options.FirstOrDefault(o => o.Value.Contains("selected")) ?? (m.Groups[1].Value.Contains("size=") ? null : options.FirstOrDefault());
                if (chosen != null) fields[Attribute(m.Value, "name")] = HttpUtility.HtmlDecode(Attribute(chosen.Value, "value"));
            }
            foreach (Match m in Regex.Matches(html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                fields[Attribute(m.Value, "name")] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            return fields;
        }

        public static string Attribute(string tag, string name)
        {
            // Needs whitespace before the name so it does not match the end of a longer attribute.
            // Unquoted values give null.
            var m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>The __doPostBack target and argument of the first link whose text matches.</summary>
        public string[] PostBackLink(string text, string scope = null)
        {
            // Reads the HTML-encoded __doPostBack call in a link whose text equals the given text
            // exactly. With no match both parts come back empty.
            var m = Regex.Match(scope ?? Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "<");
            return new[] { m.Groups[1].Value, m.Groups[2].Value };
        }

        /// <summary>The inner text of the element with that id.</summary>
        public string Text(string id)
        {
            // Takes the text after the opening tag up to the first closing tag, so nested markup
            // cuts it short. No match gives an empty string.
            var m = Regex.Match(Html, "id=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</", RegexOptions.Singleline);
            return HttpUtility.HtmlDecode(m.Groups[1].Value);
        }
    }

    /// <summary>Reads and writes the SQL Server stand-in's data through SqlClient.</summary>
    public static class Db
    {
        public static readonly string ConnectionString = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SAM_SQL_PORT") ?? "14330") + ";Initial Catalog=SAM;User ID=sam;Password=sam";

        public static DataTable Query(string sql, params object[] namesAndValues)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                // Arguments alternate name then value, e.g. (sql, "@u", 2) adds one parameter @u =
                // 2.
                for (int i = 0; i < namesAndValues.Length; i += 2) cmd.Parameters.AddWithValue((string)namesAndValues[i], namesAndValues[i + 1]);
                conn.Open();
                var table = new DataTable();
                using (var reader = cmd.ExecuteReader()) table.Load(reader);
                return table;
            }
        }

        public static int Execute(string sql, params object[] namesAndValues)
        {
            // Runs through Query. The number returned is the row count of any result set the
            // statement produces.
            return Query(sql, namesAndValues).Rows.Count;
        }

        public static object Scalar(string sql, params object[] namesAndValues)
        {
            var table = Query(sql, namesAndValues);
            // First column of the first row, or null when the result has no rows.
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }
    }
}

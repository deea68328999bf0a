/*
 * Browser plays the page the way a browser would: Get loads a page, and each Post scrapes that
 * page's inputs, overrides some of them and posts back to the same URL. Every response replaces
 * Html, so a chain of calls always works on the newest page. Db runs SQL against the PostgreSQL
 * sample database and reloads its seed script. Tests run one at a time because each resets the
 * same database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>如瀏覽器般開啟頁面，再帶著頁面上的欄位(含 __VIEWSTATE、__EVENTVALIDATION)按鈕回傳</summary>
    public class Browser
    {
        /// <summary>
        /// Base address of the pages. The WEB_URL environment variable overrides it.
        /// </summary>
        static readonly string Root = Environment.GetEnvironmentVariable("WEB_URL") ?? "http://127.0.0.1:8087/FrmactReceiptAudit_actPay/";
        readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Set only by Get. Post sends the form to this address, so Get must come first.
        /// </summary>
        string url;
        public HttpResponseMessage Response;
        public string Html;

        public Browser Get(string path)
        {
            url = Root + path;
            return Read(http.GetAsync(url).Result);
        }

        /// <summary>按下 button，fields 為「名稱, 值」成對的輸入</summary>
        public Browser Post(string button, params string[] fields)
        {
            // Gathers the named inputs the way a form submit would, leaving out buttons and
            // disabled fields. ToDictionary throws if two inputs share a name.
            var form = Regex.Matches(Html, "<input[^>]*>").Cast<Match>().Select(m => m.Value)
                .Where(t => !Regex.IsMatch(t, "type=\"(submit|button)\"|disabled=") && Attr(t, "name") != null)
                .ToDictionary(t => Attr(t, "name"), t => WebUtility.HtmlDecode(Attr(t, "value") ?? ""));
            // Pairs given as arguments replace the scraped values. An odd count throws when it
            // reads fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // Adds the pressed button's name to the form so the page sees which button was
            // clicked.
            form[button] = "按鈕";
            var body = string.Join("&", form.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            return Read(http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
        }

        Browser Read(HttpResponseMessage response)
        {
            Response = response;
            Html = response.Content.ReadAsStringAsync().Result;
            // A failing status fails the test, with the response body as the message.
            Assert.True(response.IsSuccessStatusCode, Html);
            return this;
        }

        static string Attr(string tag, string name)
        {
            // Matches only an attribute that is preceded by a space and written in double quotes.
            var m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>名為 name 的輸入欄位目前的值</summary>
        public string Value(string name) => WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<input[^>]* name=\"" + Regex.Escape(name) + "\"[^>]*>").Value, "value") ?? "");
    }

    /// <summary>讀取或重設範例資料</summary>
    public static class Db
    {
        /// <summary>
        /// The DB_CONN environment variable overrides this connection string.
        /// </summary>
        static readonly string Conn = Environment.GetEnvironmentVariable("DB_CONN") ?? "Host=127.0.0.1;Port=55432;Database=account;Username=postgres";

        public static object Scalar(string sql)
        {
            using (var c = new NpgsqlConnection(Conn))
            {
                c.Open();
                return new NpgsqlCommand(sql, c).ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs the whole seed script as one command. The path climbs from the test output folder
        /// to the web project's db folder.
        /// </summary>
        public static void Reset() => Scalar(System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "/../../../../src/UI.actReceiptAudit.Web/db/data.sql"));
    }
}

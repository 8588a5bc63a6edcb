using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebClient.Tests
{
    /// <summary>
    /// Runs requests through ASP.NET inside the site's application domain.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// Null gives an unlimited lifetime, so the cross-domain proxy held by Site never expires
        /// between requests.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        public string[] Process(string page, string query, string body, string cookie)
        {
            StringWriter output = new StringWriter();
            Request request = new Request(page, query, output, body, cookie);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest can return before the page finishes, so this waits for EndOfRequest.
            // On a timeout after 120000 ms (two minutes), whatever output was written so far is
            // returned.
            request.Done.WaitOne(120000);
            // Plain strings cross the application domain boundary. The order is status, body, then
            // the last Set-Cookie value.
            return new string[] { request.Status.ToString(), output.ToString(), request.SetCookie };
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string cookie;
            /// <summary>
            /// Stays 200 unless the runtime calls SendStatus.
            /// </summary>
            public int Status = 200;
            public string SetCookie;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public Request(string page, string query, TextWriter output, string body, string cookie) : base(page, query, output)
            {
                // Only a null body means GET. An empty string still posts, with a length of 0.
                this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
                this.cookie = cookie;
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie) return cookie;
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
            /// <summary>
            /// The whole body is handed over up front, so the runtime never asks for more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override string GetRemoteAddress() { return "127.0.0.1"; }
            public override string GetLocalAddress() { return "127.0.0.1"; }
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value)
            {
                // Only the last Set-Cookie is kept; an earlier one in the same response is lost.
                if (index == HeaderSetCookie) SetCookie = value;
                base.SendKnownResponseHeader(index, value);
            }
            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) SetCookie = value;
                base.SendUnknownResponseHeader(name, value);
            }
            /// <summary>
            /// Signalled after the base call, so Process reads the output only once the runtime has
            /// finished with it.
            /// </summary>
            public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
        }
    }

    /// <summary>
    /// The site as the start script lays it out (Default.aspx, Web.config, bin/, Settings) in a
    /// temporary folder; the service started in this process as the service's tests start it, and a
    /// stand-in of its replies on 127.0.0.1, either of which the site is pointed at through its
    /// SPHandler; and a browser session with its form state.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// A fixed path outside the temporary folder, shared by every Site. Its earlier content is
        /// saved and written back in Dispose.
        /// </summary>
        public static readonly string ConfigFile = "/usr/share/SilentPrint3 Client/Configuration/SilentPrint3_Interface.config";
        public readonly FakeService Service = new FakeService();
        public readonly global::Service.Tests.ServiceFixture RealService = new global::Service.Tests.ServiceFixture();
        public readonly string Root;
        private readonly PageHost host;
        private readonly string savedConfig;

        public Site()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "007_SilentPrintWebClient"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            string web = Path.Combine(repo, "007_SilentPrintWebClient");
            Root = Path.Combine(Path.GetTempPath(), "spweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            File.Copy(Path.Combine(web, "Default.aspx"), Path.Combine(Root, "Default.aspx"));
            File.Copy(Path.Combine(web, "Web.config"), Path.Combine(Root, "Web.config"));
            foreach (string dll in Directory.GetFiles(Path.Combine(web, "bin"), "*.dll"))
            {
                File.Copy(dll, Path.Combine(Root, "bin", Path.GetFileName(dll)));
            }
            // The new application domain loads PageHost from the site's bin, so the test assembly
            // must be there.
            File.Copy(typeof(PageHost).Assembly.Location, Path.Combine(Root, "bin", Path.GetFileName(typeof(PageHost).Assembly.Location)));
            Directory.CreateDirectory(Path.Combine(Root, "Settings"));
            File.Copy(Path.Combine(web, "Settings", "TextFileSettings"), Path.Combine(Root, "Settings", "TextFileSettings"));

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            Directory.CreateDirectory("/usr/share/SilentPrint3 Client/Logs");
            // When no file existed before, Dispose leaves the copied config in place.
            savedConfig = File.Exists(ConfigFile) ? File.ReadAllText(ConfigFile) : null;
            File.Copy(Path.Combine(web, "Configuration", "SilentPrint3_Interface.config"), ConfigFile, true);

            host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", Root);
        }

        public void Dispose()
        {
            Service.Dispose();
            RealService.Dispose();
            // Failures to delete the temporary site are ignored.
            try { Directory.Delete(Root, true); } catch { }
            if (savedConfig != null) File.WriteAllText(ConfigFile, savedConfig);
        }

        // ---- browser session ----
        private string cookie = "";
        public string Html = "";

        /// <summary>Points the site at a service and starts a new browser session</summary>
        public void NewSession(string serviceUrl)
        {
            string answer = Get("SPHandler.axd", "SPServiceIP=" + serviceUrl.Replace('.', '-'));
            if (!answer.Contains("SPServiceIP successfully updated")) throw new Exception(answer);
            cookie = "";
            Html = "";
        }

        public string Get(string page, string query = "")
        {
            return Send(page, query, null);
        }

        private string Send(string page, string query, string body)
        {
            string[] r = host.Process(page, query, body, cookie);
            // Keeps only name=value, e.g. "a=b; path=/" becomes "a=b". A response without
            // Set-Cookie keeps the previous cookie.
            if (!string.IsNullOrEmpty(r[2])) cookie = r[2].Split(';')[0];
            // A 302 is accepted but not followed; Html becomes the redirect's body.
            if (r[0] != "200" && r[0] != "302") throw new Exception("HTTP " + r[0] + "\n" + r[1]);
            Html = r[1];
            return Html;
        }

        /// <summary>
        /// Posts the page back as a browser does: the hidden and chosen fields of the last page
        /// plus the fields given (a button's name, or __EVENTTARGET for an auto postback).
        /// </summary>
        public string PostBack(params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Fields are gathered as hidden, select, text, then checkbox; a later one with the
            // same name replaces an earlier one, and the given fields replace them all.
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string name = Attr(m.Value, "name");
                if (name != null) form[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match selected = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                // Without a selected option, the first option is sent, as a browser does.
                if (!selected.Success) selected = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
                if (selected.Success) form[m.Groups[1].Value] = HttpUtility.HtmlDecode(selected.Groups[1].Value);
            }
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"text\"[^>]*>"))
            {
                string name = Attr(m.Value, "name");
                if (name != null) form[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"checkbox\"[^>]*>"))
            {
                string name = Attr(m.Value, "name");
                // Unchecked boxes are left out. A checked box without a value sends "on".
                if (name != null && m.Value.Contains("checked=\"checked\"")) form[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "on");
            }
            // A target left on the last page would otherwise be sent again; it is present only
            // when passed in fields.
            form.Remove("__EVENTTARGET");
            // Fields come in name/value pairs; an unpaired last item is ignored.
            for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> f in form)
            {
                body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
            }
            return Send("Default.aspx", "", body.ToString());
        }

        /// <summary>Clicks an ImageButton</summary>
        public string ClickImage(string id, params string[] fields)
        {
            // ASP.NET recognises an ImageButton click by its .x and .y coordinates.
            List<string> all = new List<string>(fields) { id + ".x", "1", id + ".y", "1" };
            return PostBack(all.ToArray());
        }

        /// <summary>Clicks a Button</summary>
        public string Click(string id, params string[] fields)
        {
            // A Button counts as clicked when its name is posted with any value.
            List<string> all = new List<string>(fields) { id, "x" };
            return PostBack(all.ToArray());
        }

        /// <summary>The name the page and the tray give their files in ~/Results</summary>
        public static readonly string Computer = Environment.MachineName.ToLower();

        /// <summary>The tray marks itself present with ~/Results/open_&lt;computer name&gt;</summary>
        public void TrayIsRunning()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Results"));
            File.WriteAllText(Path.Combine(Root, "Results", "open_" + Computer), "");
        }

        /// <summary>What the page last asked the tray for, in ~/Results/Dialogue_&lt;computer name&gt;.txt</summary>
        public string TrayRequest()
        {
            return File.ReadAllText(Path.Combine(Root, "Results", "Dialogue_" + Computer + ".txt"));
        }

        /// <summary>The tray's answer, as it writes ~/Results/Results_&lt;computer name&gt;.txt</summary>
        public void TrayAnswers(string line)
        {
            File.WriteAllText(Path.Combine(Root, "Results", "Results_" + Computer + ".txt"), line + "\n");
        }

        public string Text(string id)
        {
            // Takes the first span with this id. Inner tags become spaces before decoding.
            Match m = Regex.Match(Html, "id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            return m.Success ? HttpUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]+>", " ")) : null;
        }

        private static string Attr(string tag, string name)
        {
            // The leading whitespace keeps "name" from matching inside a longer attribute, e.g.
            // "classname=".
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}

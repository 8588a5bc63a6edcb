using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SilentPrintSystemTray;

namespace Tray.Tests
{
    /// <summary>The tray's configuration read from a file of the test's own instead of the installed one.</summary>
    class TestConfig : SilentPrintConfiguration.SilentPrintConfigurationFile
    {
        /// <summary>
        /// The fields are set again after the base constructor runs, so every value read through
        /// this object comes from the file at path.
        /// </summary>
        public TestConfig(string path) : base(0)
        {
            // ConfigurationUserLevel.None opens only the mapped file, with no per-user file
            // layered over it.
            m_Config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            m_AppSettings = (AppSettingsSection)m_Config.GetSection("appSettings");
            m_ErrorText = "";
        }
    }

    /// <summary>Answers on 127.0.0.1 with a set reply per function name and keeps the bodies it received.</summary>
    class Listener : IDisposable
    {
        private readonly HttpListener http = new HttpListener();
        public readonly string Url;
        public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
        public readonly List<KeyValuePair<string, string>> Received = new List<KeyValuePair<string, string>>();

        public Listener(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            http.Prefixes.Add(Url);
            http.Start();
            // Only one request is awaited at a time; Answer asks for the next one.
            http.BeginGetContext(Answer, null);
        }

        private void Answer(IAsyncResult ar)
        {
            HttpListenerContext c;
            try
            {
                c = http.EndGetContext(ar);
                // The next request is awaited before this one is handled, so a slow reply does not
                // hold up later calls. Once Dispose closes the listener, EndGetContext throws and
                // the catch ends the chain.
                http.BeginGetContext(Answer, null);
            }
            catch
            {
                return;
            }
            string body;
            using (StreamReader r = new StreamReader(c.Request.InputStream))
            {
                body = r.ReadToEnd();
            }
            // The path without its leading slash is the function name, e.g. "/http_func_status"
            // gives "http_func_status". The query string is not part of it.
            string function = c.Request.Url.AbsolutePath.Substring(1);
            // Callbacks run on pool threads, so Received is only touched under its own lock, here
            // and in Bodies.
            lock (Received)
            {
                Received.Add(new KeyValuePair<string, string>(function, body));
            }
            string reply;
            // A function with no set reply is still recorded, but it gets a 404 with an empty
            // body.
            if (!Replies.TryGetValue(function, out reply))
            {
                c.Response.StatusCode = 404;
                c.Response.Close();
                return;
            }
            byte[] b = Encoding.UTF8.GetBytes(reply);
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }

        public List<string> Bodies(string function)
        {
            lock (Received)
            {
                // The list is copied inside the lock, so the caller holds a snapshot that later
                // requests do not change.
                return Received.Where(r => r.Key == function).Select(r => r.Value).ToList();
            }
        }

        /// <summary>
        /// Port 0 lets the system pick a free port. It is released before returning, so
        /// HttpListener can bind it.
        /// </summary>
        public static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return port;
        }

        public void Dispose()
        {
            http.Close();
        }
    }

    /// <summary>
    /// A tray icon working on a web root of the test's own, with the configuration values
    /// ProcessIcon.CheckConfigurationSettings derives from the configuration file.
    /// </summary>
    class TrayUnderTest : IDisposable
    {
        public readonly string Root;
        public readonly string ConfigPath;
        public readonly ProcessIcon Icon;
        private string savedPath;

        public TrayUnderTest(string serviceUrl)
        {
            // A fresh GUID folder per instance keeps tests from seeing each other's files.
            Root = Path.Combine(Path.GetTempPath(), "tray-" + Guid.NewGuid().ToString("N"));
            foreach (string d in new[] { "Results", "Help", "Templates", "Job_Files", "Logs", "in" })
            {
                Directory.CreateDirectory(Path.Combine(Root, d));
            }
            // WebRoot is written with a trailing slash, because the paths below are built by
            // appending to it.
            ConfigPath = Path.Combine(Root, "SilentPrint3_Client.config");
            File.WriteAllText(ConfigPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>"
                + "<add key=\"SPServiceIP\" value=\"" + serviceUrl + "\" />"
                + "<add key=\"ClientTimeout\" value=\"2000\" />"
                + "<add key=\"WebRoot\" value=\"" + Root + "/\" />"
                + "</appSettings></configuration>");

            // SPConfig must be set before the licence is built, because the licence is made from
            // it.
            Program.SPConfig = new TestConfig(ConfigPath);
            Program.SPLicence = new SilentPrintLicence.Licence(Program.SPConfig);
            string webRoot = Program.SPConfig["WebRoot"];
            Program.Configuration.SPServiceIP = serviceUrl;
            Program.Configuration.ResultsFilePath = webRoot + @"Results\";
            Program.Configuration.TemplatesPath = webRoot + @"Templates\";
            Program.Configuration.JobFilesPath = webRoot + @"Job_Files\";
            Program.Configuration.LogFilesPath = webRoot + @"Logs\";
            // These Program fields are static and outlive a test, so each instance sets them
            // again.
            Program.strLastMessageShown = "";
            Program.bIconLoaded = true;

            Icon = new ProcessIcon();
            Program.pi = Icon;
            // "testpc" must match the name in DialogueFile.
            Set("strComputerName", "testpc");
            // the dialogue timer as Display sets it; a test turns it on or ticks it itself
            Icon.tmrDialogue = new System.Windows.Forms.Timer();
            // The handler is private, so the tick reaches it through Call.
            Icon.tmrDialogue.Tick += (sender, e) => Call("tmrDialogue_Tick", sender, e);
            Icon.tmrDialogue.Interval = 500;
        }

        public string InFolder
        {
            get { return Path.Combine(Root, "in"); }
        }

        public string DialogueFile
        {
            get { return Path.Combine(Root, "Results", "Dialogue_testpc.txt"); }
        }

        public object Call(string method, params object[] args)
        {
            // Only non-public instance methods are found. For any other name GetMethod returns
            // null and Invoke throws. Exceptions inside the method arrive wrapped in
            // TargetInvocationException.
            return typeof(ProcessIcon).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Icon, args);
        }

        public void Set(string field, object value)
        {
            typeof(ProcessIcon).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Icon, value);
        }

        /// <summary>Writes a request as the web client does and lets the dialogue timer take it.</summary>
        public void Request(string line)
        {
            File.WriteAllText(DialogueFile, line + "\r\n");
            // The earliest possible time, so no earlier request is left for the tick to compare
            // against.
            Set("dtLastRequest", DateTime.MinValue);
            Call("tmrDialogue_Tick", null, EventArgs.Empty);
        }

        /// <summary>Puts an xdg-open first on the path that records each address it is asked to open, one a line.</summary>
        public string RecordOpenedPages()
        {
            string opener = Path.Combine(Root, "xdg-open");
            string record = Path.Combine(Root, "opened.txt");
            // The record is rebuilt in a .part file and moved into place, so a reader never sees
            // half a file. On the first call cat finds no record, and its error is discarded.
            File.WriteAllText(opener, "#!/bin/sh\n(cat " + record + " 2>/dev/null; echo \"$1\") > " + record + ".part && mv " + record + ".part " + record + "\n");
            // The script must be executable before PATH points at it, hence the wait.
            System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
            savedPath = Environment.GetEnvironmentVariable("PATH");
            // Root goes first so this xdg-open is found before any other. Dispose puts the old
            // PATH back.
            Environment.SetEnvironmentVariable("PATH", Root + ":" + savedPath);
            return record;
        }

        public string Results(string id)
        {
            // Trim drops the line ending that follows the result.
            return File.ReadAllText(Path.Combine(Root, "Results", "Results_" + id + ".txt")).Trim();
        }

        public string MakeFile(string name, int size, DateTime written)
        {
            string path = Path.Combine(InFolder, name);
            File.WriteAllText(path, new string('x', size));
            // The time is set after writing, because the write itself would change it.
            File.SetLastWriteTime(path, written);
            return path;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // At most 100 polls of 100 ms, about 10 seconds. DoEvents lets WinForms timers on this
            // thread tick while waiting.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
            // The condition is checked once more, so a change during the last sleep still counts.
            return condition();
        }

        public void Dispose()
        {
            // savedPath is only set once RecordOpenedPages has run.
            if (savedPath != null)
            {
                Environment.SetEnvironmentVariable("PATH", savedPath);
            }
            // a timer left on would tick in a later test's WaitFor, on that test's Results folder
            Icon.tmrDialogue.Dispose();
            Icon.Dispose();
            Directory.Delete(Root, true);
        }
    }
}

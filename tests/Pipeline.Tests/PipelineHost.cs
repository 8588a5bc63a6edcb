using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using UglyToad.PdfPig;
using Xunit;

namespace Pipeline.Tests
{
    /// <summary>
    /// One service for the whole run, started by the service tests' fixture as Program's /r mode
    /// starts it, with the licence server address at 127.0.0.1 where nothing listens. Reserved
    /// tasks stay off: the log archivist would take the logs the tests read. Shared by every test
    /// class so the classes run in parallel; stopped when the test process ends.
    /// </summary>
    public sealed class PipelineHost
    {
        private static readonly Lazy<PipelineHost> host = new Lazy<PipelineHost>(() => new PipelineHost());
        public static PipelineHost Host { get { return host.Value; } }

        private readonly global::Service.Tests.ServiceFixture service;
        public string BaseUrl { get { return service.BaseUrl; } }
        /// <summary>Keeps this run's task names apart from any other run's.</summary>
        public string RunId { get; } = DateTime.Now.ToString("HHmmss");

        private PipelineHost()
        {
            // Mono fills its printer list on first use without a lock: filled once here, so the
            // first files of tasks started together don't race to fill it.
            new System.Drawing.Printing.PrinterSettings();
            service = new global::Service.Tests.ServiceFixture();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => service.Dispose();
        }

        public XElement Get(string sPath)
        {
            return call(w => w.DownloadString(BaseUrl + sPath), true);
        }

        public XElement Post(string sPath, string sBody)
        {
            return call(w => w.UploadString(BaseUrl + sPath, sBody), false);
        }

        /// <summary>
        /// The service answers "busy" while it parses another request, and its listener may drop a
        /// connection when many come at once: asked again, as its clients do (a dropped post is not
        /// sent twice).
        /// </summary>
        private static XElement call(Func<WebClient, string> f, bool bAgainWhenDropped)
        {
            XElement r = null;
            for (int i = 0; i < 200 && (r == null || r.Name.LocalName == "busy"); i++)
            {
                if (i > 0) Thread.Sleep(50);
                try
                {
                    using (WebClient w = new WebClient())
                    {
                        r = XDocument.Parse(f(w)).Root;
                    }
                }
                catch (WebException) when (bAgainWhenDropped && i < 20)
                {
                    r = null;
                }
            }
            return r;
        }

        /// <summary>Elements below e named n, in any letter case.</summary>
        public static IEnumerable<XElement> All(XElement e, string n)
        {
            return e.Descendants().Where(x => string.Equals(x.Name.LocalName, n, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement One(XElement e, string n)
        {
            return All(e, n).FirstOrDefault();
        }

        /// <summary>Text of every page of a PDF, or null while it can't be read (still being written).</summary>
        public static string PdfText(string sPath, string sPassword = null)
        {
            try
            {
                using (PdfDocument d = PdfDocument.Open(sPath, new ParsingOptions { Password = sPassword ?? "" }))
                {
                    return string.Join("\n", d.GetPages().Select(p => p.Text));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A job the PDF queue wrote into ~/PDF since a moment, holding a marker text.</summary>
        public static string PrintedJob(DateTime since, string sMarker, int iSeconds = 90)
        {
            string sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            string sFound = null;
            WaitFor(() =>
            {
                if (!Directory.Exists(sDir)) return false;
                sFound = new DirectoryInfo(sDir).GetFiles("*.pdf").Where(f => f.LastWriteTime >= since.AddSeconds(-1))
                    .Select(f => f.FullName).FirstOrDefault(f => (PdfText(f) ?? "").Contains(sMarker));
                return sFound != null;
            }, iSeconds);
            return sFound;
        }

        public static bool WaitFor(Func<bool> test, int iSeconds = 60)
        {
            for (int i = 0; i < iSeconds * 4 && !test(); i++)
            {
                Thread.Sleep(250);
            }
            return test();
        }
    }

    /// <summary>
    /// A task of the Business type made the way a client makes one: the template the service gives
    /// for the name, its folders pointed under a temporary folder, the printer at the PDF queue,
    /// edited, added with http_func_config_add and started. Dispose deletes it again.
    /// </summary>
    public sealed class PipelineTask : IDisposable
    {
        private readonly PipelineHost h = PipelineHost.Host;
        public string Name { get; }
        public string Root { get; }
        public XElement Xml { get; }

        public PipelineTask(string sName)
        {
            Name = "pl_" + sName + "_" + h.RunId;
            Root = Path.Combine(Path.GetTempPath(), "sp_pipeline", Name);
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            foreach (string s in new[] { "in", "out", "pdf", "fail" })
            {
                Directory.CreateDirectory(Path.Combine(Root, s));
            }
            Xml = PipelineHost.One(h.Get("http_func_get_blank_task_template/" + Name), "task");
            Source("Watch Folder", In);
            Source("ToPDF", Path.Combine(Root, "pdf") + "/");
            Source("Failed Files", Path.Combine(Root, "fail") + "/");
            Source("Archive", Out);
            Source("Printer", "PDF");
            Var("Watch Folder", "func_var_int_poll_delay_seconds", "1");
        }

        public string In { get { return Path.Combine(Root, "in") + "/"; } }
        public string Out { get { return Path.Combine(Root, "out") + "/"; } }
        public string Pdf(string sFile) { return Path.Combine(Root, "pdf", sFile); }

        public XElement IPO(string sName)
        {
            return Xml.Elements().SelectMany(e => e.Elements()).First(e => (string)PipelineHost.One(e, "name") == sName);
        }

        public PipelineTask Source(string sIPO, string sValue)
        {
            PipelineHost.One(IPO(sIPO), "source").Value = sValue;
            return this;
        }

        public PipelineTask Var(string sIPO, string sVar, string sValue)
        {
            XElement vs = PipelineHost.One(IPO(sIPO), "variables");
            XElement v = vs.Elements().FirstOrDefault(e => (string)PipelineHost.One(e, "name") == sVar);
            if (v == null)
            {
                vs.Add(v = new XElement("variable", new XElement("name", sVar), new XElement("value"), new XElement("type", "STRING")));
            }
            PipelineHost.One(v, "value").Value = sValue;
            return this;
        }

        public PipelineTask Drop(string sIPO)
        {
            IPO(sIPO).Remove();
            return this;
        }

        /// <summary>Adds an IPO as get_blank_IPO gives it, before the last output (the clean up).</summary>
        public PipelineTask Add(string sType)
        {
            XElement ipo = h.Get("http_func_get_blank_IPO/" + sType + "/" + Name).Elements().First();
            XElement list = Xml.Elements().First(e => e.Name.LocalName == ipo.Name.LocalName + "s");
            if (list.Elements().Any() && ipo.Name.LocalName == "output")
            {
                list.Elements().Last().AddBeforeSelf(ipo);
            }
            else
            {
                list.Add(ipo);
            }
            return this;
        }

        public PipelineTask Replace(string sIPO, XElement x)
        {
            PipelineHost.One(IPO(sIPO), x.Name.LocalName).ReplaceWith(x);
            return this;
        }

        public static XElement Match(string sVar, string sValue, string sType, string sLogic, string sGroup = "AND")
        {
            return new XElement("variable", new XElement("name", sVar), new XElement("value", sValue), new XElement("type", sType),
                new XElement("logic", sLogic), new XElement("grouplogic", sGroup));
        }

        public XElement AddToService()
        {
            return h.Post("http_func_config_add/" + Name, Xml.ToString());
        }

        public PipelineTask Start()
        {
            AddToService();
            h.Get("http_func_task_start/" + Name);
            Assert.True(PipelineHost.WaitFor(() => (string)PipelineHost.One(h.Get("http_func_tasks_get/" + Name), "running") == "True", 30));
            return this;
        }

        public string Put(string sFile, string sText)
        {
            string p = Path.Combine(In, sFile);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, sText);
            return p;
        }

        public bool WaitOut(string sRelative, int iSeconds = 60)
        {
            return PipelineHost.WaitFor(() => File.Exists(Path.Combine(Out, sRelative)), iSeconds);
        }

        public XElement Log(string sIPO = null)
        {
            return h.Get("http_func_get_log/" + Name + (sIPO == null ? "" : "/" + Uri.EscapeDataString(sIPO)));
        }

        public void Dispose()
        {
            try { h.Get("http_func_config_delete/" + Name); } catch (WebException) { }
            try { Directory.Delete(Root, true); } catch (IOException) { }
            try { Directory.Delete(Path.Combine(MireTra.Native.Tasks.FATask.getProcessingFolder(), Name), true); } catch (IOException) { }
        }
    }
}

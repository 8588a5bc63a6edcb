using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace WebClient.Tests
{
    /// <summary>
    /// The screens that read or change the service's tasks, through Default.aspx against the service
    /// itself, so a reply the page misreads fails them
    /// </summary>
    [Collection("site")]
    public class ServicePageTests : IDisposable
    {
        private readonly Site site;
        private readonly global::Service.Tests.ServiceFixture service;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder and task
        /// name. The Guid in "N" form keeps folder names from colliding between runs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "spweb-task-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The name carries the time of day down to milliseconds, so each test addresses only its
        /// own task. Dispose deletes the task under this name.
        /// </summary>
        private readonly string name = "web_t" + DateTime.Now.ToString("HHmmssfff");

        public ServicePageTests(Site site)
        {
            this.site = site;
            service = site.RealService;
            // Points the site at the real service and drops the cookie and last page, so no
            // session state carries over from another test.
            site.NewSession(service.BaseUrl);
            foreach (string d in new[] { "in", "in2", "pdf", "fail", "out" })
            {
                Directory.CreateDirectory(Path.Combine(folder, d));
            }
        }

        public void Dispose()
        {
            // The task is removed before its folders are deleted. This runs even when a test never
            // created the task, and the reply is not checked.
            service.Get("http_func_config_delete/" + name);
            Directory.Delete(folder, true);
        }

        private string Dir(string d)
        {
            // The trailing "/" is part of the value compared with the service's reply. For
            // example, Dir("in") must equal the Watch Folder source exactly.
            return Path.Combine(folder, d) + "/";
        }

        /// <summary>A task as the service's template makes it, its folders under the test's own</summary>
        private void AddTask()
        {
            // Only elements with a source child are filled in. Names not listed below keep the
            // template's source.
            XElement task = service.Get("http_func_get_blank_task_template/" + name).Element("tasks").Element("task");
            foreach (XElement ipo in task.Descendants().Where(e => e.Element("source") != null))
            {
                switch ((string)ipo.Element("name"))
                {
                    case "Watch Folder": ipo.Element("source").Value = Dir("in"); break;
                    case "ToPDF": ipo.Element("source").Value = Dir("pdf"); break;
                    case "Failed Files": ipo.Element("source").Value = Dir("fail"); break;
                    case "Archive": ipo.Element("source").Value = Dir("out"); break;
                    // "PDF" is the same printer that CreateASimpleTask picks from the list.
                    case "Printer": ipo.Element("source").Value = "PDF"; break;
                }
            }
            service.Post("http_func_config_add/" + name, task.ToString());
        }

        private string Source(string ipo)
        {
            XElement task = service.Get("http_func_config_get/" + name).Element("task");
            // Returns null when the service has no task under this name, which DeleteATask relies
            // on. First throws if no element has that name.
            return task == null ? null : (string)task.Descendants().First(e => (string)e.Element("name") == ipo).Element("source");
        }

        private XElement[] WatchFolderErrors()
        {
            return service.Get("http_func_tasks_status/" + name).Descendants("input")
                .Where(e => (string)e.Attribute("name") == "Watch Folder").Descendants("error").ToArray();
        }

        [Fact]
        public void CreateASimpleTask()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnCreateTask");
            // The printer list posts back first, so the chosen printer is in the page state when
            // the task is saved.
            site.PostBack("__EVENTTARGET", "ddPrinterList", "ddPrinterList", "PDF");
            string html = site.Click("btnSaveNewTask", "txtTaskName", name, "txtInputName", Dir("in"), "txtFailedFolder", Dir("fail"));
            Assert.Contains(name + " has been successfully created", html);
            Assert.Equal(Dir("in"), Source("Watch Folder"));
        }

        [Fact]
        public void EditATaskAndSaveIt()
        {
            AddTask();
            site.Get("Default.aspx");
            site.ClickImage("btnEditTask");
            string html = site.PostBack("__EVENTTARGET", "ddEditTaskList", "ddEditTaskList", name);
            Assert.Contains("value=\"" + Dir("in") + "\"", html);
            // These fields override the values the edit page filled in; all other fields are sent
            // as the page showed them.
            html = site.Click("btnSaveNewTask", "txtInputName", Dir("in2"), "chkLstFileMaskInput$0", "txt", "txtPrintToFileExtension", "pdf", "txtCopies", "1");
            Assert.Contains("Task has been successfully updated", html);
            Assert.Equal(Dir("in2"), Source("Watch Folder"));
        }

        [Fact]
        public void DeleteATask()
        {
            AddTask();
            site.Get("Default.aspx");
            string html = site.Click("btnHiddenStartStopTask", "hidTaskName", "DeleteTask," + name + ",");
            Assert.DoesNotContain("could not be deleted", html);
            Assert.Null(Source("Watch Folder"));
        }

        [Fact]
        public void ClickingATaskNameOpensItsStatus()
        {
            AddTask();
            site.Get("Default.aspx");
            string html = site.ClickImage("hidbtnTaskStatus", "hidTaskStatusClicked", name);
            Assert.Contains("Task Name:</td><td>" + name + "</td>", html);
            Assert.DoesNotContain("is not compatible with the current licence", html);
            // the health check: the task's running state and each input, their buttons naming the task
            html = site.Click("btnHiddenStartStopTask", "hidTaskName", "showDetail," + name + ",false");
            // The page HTML-encodes the quotes inside the onclick script, so the match has to use
            // &#39;.
            Assert.Contains("StartStopTaskElement(&#39;startStopIPO," + name + ",&#39;", html);
            Assert.Contains("StartStopTaskElement(&#39;clearErrors," + name + ",Watch Folder&#39;", html);
        }

        /// <summary>A mail store the document stand-in can't read stops the watch folder with an error</summary>
        [Fact]
        public void ClearTheErrorsOfAnInput()
        {
            AddTask();
            service.Get("http_func_task_start/" + name);
            File.WriteAllText(Path.Combine(folder, "in", "box.pst"), "not a mail store");
            // The error appears only after the service has tried the file, so this polls rather
            // than checks once.
            Assert.True(global::Service.Tests.ServiceFixture.WaitFor(() => WatchFolderErrors().Any()));
            site.Get("Default.aspx");
            site.Click("btnHiddenStartStopTask", "hidTaskName", "clearErrors," + name + ",Watch Folder,False");
            Assert.Empty(WatchFolderErrors());
        }

        [Fact]
        public void PreferencesSetTheServiceTaskLogLevel()
        {
            site.Get("Default.aspx");
            string html = site.ClickImage("btnPreferences");
            Assert.Contains("value=\"25\"", html);
            html = site.PostBack("__EVENTTARGET", "ddServiceTaskLogTracing", "ddServiceTaskLogTracing", "Warning");
            Assert.DoesNotContain("An error has occurred", html);
        }

        [Fact]
        public void SearchTheLogsOfATask()
        {
            AddTask();
            site.Get("Default.aspx");
            // Marks the tray as present before the logs screen is opened.
            site.TrayIsRunning();
            site.ClickImage("btnViewLogs");
            site.PostBack("__EVENTTARGET", "ddLogTasks", "ddLogTasks", name);
            site.Click("btnRunSearch", "txtLogAmountLines", "10");
            // written into the site's Logs for the tray to show; the first input is chosen
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(site.Root, "Logs"), name + "_*.log").Single());
            Assert.StartsWith("Watch Folder - Log", log);
        }
    }
}

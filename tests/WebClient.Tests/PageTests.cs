using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WebClient.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>One test per screen, through Default.aspx as ASP.NET serves it</summary>
    [Collection("site")]
    public class PageTests
    {
        private readonly Site site;
        private readonly FakeService service;

        public PageTests(Site site)
        {
            this.site = site;
            service = site.Service;
            service.Reset();
            site.NewSession();
        }

        [Fact]
        public void FirstPageListsTheServiceTasks()
        {
            string html = site.Get("Default.aspx");
            Assert.Contains("Alpha", html);
            Assert.Contains("Images/TaskRunning.png' id='BetaImage'", html);
            Assert.NotEmpty(service.CallsTo("http_func_handshake"));
        }

        [Fact]
        public void TimerTickRefreshesTheTaskList()
        {
            site.Get("Default.aspx");
            service.Replies["http_func_tasks_get"] = a => FakeService.TaskList(new[] { "Delta", "True" });
            string html = site.PostBack("__EVENTTARGET", "taskStatusTimer");
            Assert.Contains("Images/TaskRunning.png' id='DeltaImage'", html);
        }

        [Fact]
        public void StartAllAndStopAllCallTheService()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnStartProcessing");
            site.ClickImage("btnStopProcessing");
            Assert.NotEmpty(service.CallsTo("http_func_start"));
            Assert.NotEmpty(service.CallsTo("http_func_stop"));
        }

        [Fact]
        public void AboutShowsTheServiceVersionAndEdition()
        {
            site.Get("Default.aspx");
            string html = site.ClickImage("btnReturnVersion");
            Assert.Contains("3.0.1", html);
            Assert.Contains("(Enterprise)", html);
        }

        [Fact]
        public void StartOneTask()
        {
            site.Get("Default.aspx");
            site.Click("btnHiddenStartStopTask", "hidTaskName", "StartStopTasks,Alpha,False");
            Assert.Single(service.CallsTo("http_func_task_start/Alpha"));
        }

        [Fact]
        public void DeleteOneTask()
        {
            site.Get("Default.aspx");
            site.Click("btnHiddenStartStopTask", "hidTaskName", "DeleteTask,Alpha,");
            Assert.Single(service.CallsTo("http_func_config_delete/Alpha"));
        }

        [Fact]
        public void TaskStatusAsksForTheTaskDetails()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnTaskStatus", "hidTaskStatusClicked", "Alpha");
            Assert.NotEmpty(service.CallsTo("http_func_config_get/Alpha"));
            site.Click("btnHiddenStartStopTask", "hidTaskName", "showDetail,Alpha,false");
            Assert.NotEmpty(service.CallsTo("http_func_tasks_status/Alpha"));
        }

        [Fact]
        public void ClearErrorsOfAnIPO()
        {
            site.Get("Default.aspx");
            site.Click("btnHiddenStartStopTask", "hidTaskName", "clearErrors,Alpha,Watch Folder,False");
            Assert.Single(service.CallsTo("http_func_clear_IPO_errors/Alpha/Watch Folder"));
        }

        [Fact]
        public void CreateASimpleTask()
        {
            site.Get("Default.aspx");
            string html = site.ClickImage("btnCreateTask");
            Assert.Contains("<option value=\"PDF\"", html);
            site.Click("btnSaveNewTask", "txtTaskName", "Gamma", "txtInputName", "/tmp/in", "ddPrinterList", "PDF",
                       "txtPrintToFileExtension", "pdf", "txtCopies", "1", "txtFailedFolder", "/tmp/fail", "ddPostProcessAction", "Delete");
            string posted = service.Bodies["http_func_config_add/Gamma"];
            Assert.Contains("<name>Gamma</name>", posted);
            Assert.Contains("<source>/tmp/in</source>", posted);
            Assert.DoesNotContain("<name>Archive</name>", posted);
        }

        [Fact]
        public void CreateTaskWithoutANameIsRefused()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnCreateTask");
            string html = site.Click("btnSaveNewTask", "txtTaskName", "");
            Assert.Contains("Please enter a name for the task", html);
            Assert.Empty(service.CallsTo("http_func_config_add"));
        }

        [Fact]
        public void EditATaskAndSaveIt()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnEditTask");
            string html = site.PostBack("__EVENTTARGET", "ddEditTaskList", "ddEditTaskList", "Alpha");
            Assert.Contains("value=\"/tmp/in\"", html);
            site.Click("btnSaveNewTask", "txtPrintToFileExtension", "pdf", "txtCopies", "1");
            Assert.Contains("<source>/tmp/in</source>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void SearchTheLogsOfATask()
        {
            site.Get("Default.aspx");
            TrayIsRunning();
            site.ClickImage("btnViewLogs");
            site.PostBack("__EVENTTARGET", "ddLogTasks", "ddLogTasks", "Alpha");
            site.Click("btnRunSearch", "txtLogAmountLines", "10");
            Assert.Contains("<lines>10</lines>", service.Bodies[service.CallsTo("http_func_get_log").Single()]);
        }

        [Fact]
        public void BrowseAsksTheTrayAndTakesItsAnswer()
        {
            TrayIsRunning();
            string computer = Environment.MachineName.ToLower();
            string results = Path.Combine(site.Root, "Results");
            site.Get("Default.aspx");
            site.ClickImage("btnCreateTask");
            site.Click("btnBrowseInputFolder");
            Assert.Equal("input," + computer, File.ReadAllText(Path.Combine(results, "Dialogue_" + computer + ".txt")));
            File.WriteAllText(Path.Combine(results, "Results_" + computer + ".txt"), "input,/data/watched\n");
            string html = site.PostBack("__EVENTTARGET", "resultsTimer");
            Assert.Contains("value=\"/data/watched\"", html);
        }

        /// <summary>The tray marks itself present with ~/Results/open_&lt;computer name&gt;</summary>
        private void TrayIsRunning()
        {
            Directory.CreateDirectory(Path.Combine(site.Root, "Results"));
            File.WriteAllText(Path.Combine(site.Root, "Results", "open_" + Environment.MachineName.ToLower()), "");
        }

        [Fact]
        public void PreferencesSetTheServiceTaskLogLevel()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnPreferences");
            site.PostBack("__EVENTTARGET", "ddServiceTaskLogTracing", "ddServiceTaskLogTracing", "Warning");
            Assert.NotEmpty(service.CallsTo("http_func_logging_task"));
        }

        [Fact]
        public void TextFileMarginsAreSavedIntoEachTask()
        {
            service.Replies["http_func_tasks_get"] = a => FakeService.TaskList(new[] { "Alpha", "False" });
            site.Get("Default.aspx");
            site.ClickImage("btnPreferences");
            site.Click("btnSaveTxtFilePreferences", "txtTopTxtFileMargin", "12", "txtBottomTxtFileMargin", "0", "txtLeftTxtFileMargin", "0", "txtRightTxtFileMargin", "0");
            Assert.Contains("<name>func_var_int_txt_margin_top_mm</name><value>12</value>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void AdvancedEditorShowsTheTaskTree()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnAdvancedEditing");
            string html = site.PostBack("__EVENTTARGET", "ddAdvEditorTaskList", "ddAdvEditorTaskList", "Alpha");
            Assert.Contains("Watch Folder", html);
            Assert.Contains("Failed Files", html);
            site.PostBack("__EVENTTARGET", "txtAdvEditorIPOSource", "txtAdvEditorIPOSource", "/data/new");
            Assert.Contains("<name>Watch Folder</name><processfolder>/var/spool/sp/Alpha/in</processfolder><source>/data/new</source>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void SaveABatchJob()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnBatchJobs");
            site.Click("btnNewBatchJob");
            string html = site.Click("btnSaveBatchJob", "txtNewBatchJobName", "Job one", "hidBatchFileList", "/data/a.pdf,/data/b.pdf", "ddBatchTaskList", "Alpha");
            Assert.Contains("Batch job saved successfully", html);
            Assert.Equal("/data/a.pdf,/data/b.pdf,task=Alpha", File.ReadAllText(Path.Combine(site.Root, "Job_Files", "Job one.txt")));
        }

        [Theory]
        [InlineData("unlicenced", "http_func_licence_activate")]
        [InlineData("licenced", "http_func_licence_deactivate")]
        public void LicenceScreenShowsTheStatusAndPassesOnTheServicesRefusal(string status, string function)
        {
            service.Replies["http_func_licence_check"] = a => "<return name=\"http_func_licence_check\"><status>" + status + "</status><email /><expiry /></return>";
            site.Get("Default.aspx");
            string html = site.ClickImage("btnLicence");
            Assert.Contains(status.ToUpper(), site.Text("lblLicenceStatusDescription"));
            html = site.Click("btnActivateDeactivate", "txtUserName", "user@example.com", "txtUserPassword", "secret");
            Assert.NotEmpty(service.CallsTo(function));
            Assert.Contains("The licence server refused the request", html);
        }

        [Fact]
        public void HandlerAnswersTheHandshake()
        {
            Assert.Equal("Contacting website successfully", site.Get("SPHandler.axd", "handshake=yes"));
        }
    }
}

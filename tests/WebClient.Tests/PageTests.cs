using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WebClient.Tests
{
    /// <summary>
    /// Every class in the "site" collection shares one Site, and xUnit runs a collection's tests
    /// one at a time.
    /// </summary>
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
            // Site is shared, so replies changed by an earlier test are reset and a new session is
            // started.
            service.Reset();
            site.NewSession(service.Url);
        }

        [Fact]
        public void FirstPageListsTheServiceTasks()
        {
            string html = site.Get("Default.aspx");
            Assert.Contains("Alpha", html);
            // In the default list only Beta is running.
            Assert.Contains("Images/TaskRunning.png' id='BetaImage'", html);
            Assert.NotEmpty(service.CallsTo("http_func_handshake"));
        }

        [Fact]
        public void TimerTickRefreshesTheTaskList()
        {
            site.Get("Default.aspx");
            // The reply is changed after the first load, so only the timer postback can bring in
            // Delta.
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
            Assert.Contains("(Business)", html);
            Assert.Contains("Client<br />Version: 3.0.0.0", html);
        }

        [Fact]
        public void StartOneTask()
        {
            site.Get("Default.aspx");
            // The hidden field holds a comma-separated command, task name and flag.
            site.Click("btnHiddenStartStopTask", "hidTaskName", "StartStopTasks,Alpha,False");
            // Exactly one call, so a single click must not start the task twice.
            Assert.Single(service.CallsTo("http_func_task_start/Alpha"));
        }

        [Fact]
        public void CreateTaskWithoutANameIsRefused()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnCreateTask");
            string html = site.Click("btnSaveNewTask", "txtTaskName", "");
            Assert.Contains("Please enter a name for the task", html);
            // An empty name is refused before anything is sent to the service.
            Assert.Empty(service.CallsTo("http_func_config_add"));
        }

        [Fact]
        public void BrowseAsksTheTrayAndTakesItsAnswer()
        {
            site.TrayIsRunning();
            site.Get("Default.aspx");
            site.ClickImage("btnCreateTask");
            site.Click("btnBrowseInputFolder");
            // The page writes the verb and the computer name for the tray.
            Assert.Equal("input," + Site.Computer, site.TrayRequest());
            site.TrayAnswers("input,/data/watched");
            // The page takes up the tray's answer on the resultsTimer postback.
            string html = site.PostBack("__EVENTTARGET", "resultsTimer");
            Assert.Contains("value=\"/data/watched\"", html);
        }


        [Fact]
        public void AWebsiteLinkAsksTheTrayToOpenItsAddress()
        {
            site.TrayIsRunning();
            site.Get("Default.aspx");
            site.ClickImage("btnSupport");
            Assert.Equal("openwebpage,https://www.vendor.example/user_account/support_tickets.asp", site.TrayRequest());
        }

        [Fact]
        public void TextFileMarginsAreSavedIntoEachTask()
        {
            // With only Alpha listed, the save sends one config_set.
            service.Replies["http_func_tasks_get"] = a => FakeService.TaskList(new[] { "Alpha", "False" });
            site.Get("Default.aspx");
            site.ClickImage("btnPreferences");
            site.Click("btnSaveTxtFilePreferences", "txtTopTxtFileMargin", "12", "txtBottomTxtFileMargin", "0", "txtLeftTxtFileMargin", "0", "txtRightTxtFileMargin", "0");
            // Bodies holds the last body sent for each path.
            Assert.Contains("<name>func_var_int_txt_margin_top_mm</name><value>12</value>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void AdvancedEditorShowsTheTaskTree()
        {
            service.Replies["http_func_handshake"] = a => "<return name=\"Client Service Handshake\"><name>FARemoteService_SilentPrint_Enterprise</name></return>";
            site.Get("Default.aspx");
            site.ClickImage("btnAdvancedEditing");
            string html = site.PostBack("__EVENTTARGET", "ddAdvEditorTaskList", "ddAdvEditorTaskList", "Alpha");
            Assert.Contains("Watch Folder", html);
            Assert.Contains("Failed Files", html);
            site.PostBack("__EVENTTARGET", "txtAdvEditorIPOSource", "txtAdvEditorIPOSource", "/data/new");
            // The source change is sent as soon as it is posted, and the processfolder is left as
            // it was.
            Assert.Contains("<name>Watch Folder</name><processfolder>/var/spool/sp/Alpha/in</processfolder><source>/data/new</source>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void SaveABatchJob()
        {
            site.Get("Default.aspx");
            site.ClickImage("btnBatchJobs");
            site.TrayIsRunning();
            Assert.Contains("id=\"btnBatchBrowse\"", site.Click("btnNewBatchJob"));
            site.Click("btnBatchBrowse", "txtNewBatchJobName", "Job one");
            Assert.Equal("BatchSelect," + Site.Computer, site.TrayRequest());
            site.TrayAnswers("BatchSelect,/data/a.pdf,/data/b.pdf");
            site.PostBack("__EVENTTARGET", "tmrBatchJob");
            string html = site.Click("btnSaveBatchJob", "ddBatchTaskList", "Alpha");
            Assert.Contains("Batch job saved successfully", html);
            // The job file lists the chosen files and ends with the task name.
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
            // The status is shown in upper case.
            Assert.Contains(status.ToUpper(), site.Text("lblLicenceStatusDescription"));
            html = site.Click("btnActivateDeactivate", "txtUserName", "user@example.com", "txtUserPassword", "secret");
            Assert.NotEmpty(service.CallsTo(function));
            // The service's error text reaches the page as it was sent.
            Assert.Contains("The licence server refused the request", html);
        }

        [Fact]
        public void HandlerAnswersTheHandshake()
        {
            Assert.Equal("Contacting website successfully", site.Get("SPHandler.axd", "handshake=yes"));
        }
    }
}

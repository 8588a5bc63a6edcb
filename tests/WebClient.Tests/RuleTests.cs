using System;
using System.Linq;
using System.Xml;
using SilentPrintWebClient;
using Xunit;

namespace WebClient.Tests
{
    /// <summary>How the page reads the service's replies, and the busy retry</summary>
    [Collection("site")]
    public class ReplyTests
    {
        private readonly Site site;
        private readonly FakeService service;

        public ReplyTests(Site site)
        {
            this.site = site;
            service = site.Service;
            service.Reset();
            site.NewSession(service.Url);
        }

        [Fact]
        public void AnEmptyTaskListDisablesTheTaskActions()
        {
            service.Replies["http_func_tasks_get"] = a => FakeService.TaskList();
            string html = site.Get("Default.aspx");
            // No tasks leaves the task actions disabled.
            Assert.Contains("id=\"btnDeleteTask\" class=\"aspNetDisabled\"", html);
        }

        [Fact]
        public void AnErrorReplyShowsItsMessage()
        {
            site.Get("Default.aspx");
            // The error reply is set after the first load, so the page has rendered once before
            // the click meets it.
            service.Replies["http_func_tasks_get"] = a => "<error><message>The task list is unavailable</message></error>";
            string html = site.ClickImage("btnStartStopTask");
            Assert.Contains("The task list is unavailable", html);
        }

        [Fact]
        public void ReservedTasksAreNotListed()
        {
            // A reserved task is put in before the closing tag. Although it is running, it must
            // not appear.
            service.Replies["http_func_tasks_get"] = a => FakeService.TaskList(new[] { "Alpha", "False" }).Replace("</return>",
                "<task><name>LogArchivist</name><running>True</running><reserved>True</reserved><status>OK</status></task></return>");
            string html = site.Get("Default.aspx");
            Assert.Contains("Alpha", html);
            Assert.DoesNotContain("LogArchivist", html);
        }

        [Fact]
        public void ADeleteWithoutTheThirdPartStillDeletes()
        {
            site.Get("Default.aspx");
            // Only command and task name are given, with no third part.
            string html = site.Click("btnHiddenStartStopTask", "hidTaskName", "DeleteTask,Alpha");
            Assert.DoesNotContain("could not be deleted", html);
            Assert.Single(service.CallsTo("http_func_config_delete/Alpha"));
        }

        [Fact]
        public void AnOutputsStatusAfterAnotherChildGetsItsButton()
        {
            // <errors /> comes before <Status>, so the status has to be found by name, not by
            // position.
            service.Replies["http_func_tasks_status"] = a => "<result><tasks><Task taskName=\"Alpha\"><outputs><output Name=\"Printer\"><errors /><Status>started</Status></output></outputs></Task></tasks></result>";
            site.Get("Default.aspx");
            site.ClickImage("hidbtnTaskStatus", "hidTaskStatusClicked", "Alpha");
            string html = site.Click("btnHiddenStartStopTask", "hidTaskName", "showDetail,Alpha,false");
            // &#39; is the HTML-encoded apostrophe.
            Assert.Contains("StartStopTaskElement(&#39;startStopIPO,Alpha,Printer&#39;,&#39;True&#39;)", html);
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(5, false)]
        public void ABusyServiceIsAskedAgain(int busyReplies, bool listed)
        {
            site.Get("Default.aspx");
            // Busy replies answer whatever calls come next. Two are outlasted, five are not, so
            // the page's retry limit lies between them.
            for (int i = 0; i < busyReplies; i++) service.Busy.Enqueue("<busy><Return>Service busy</Return></busy>");
            string html = site.ClickImage("btnStartStopTask");
            Assert.Equal(listed, html.Contains("StartStopTaskElement(&#39;StartStopTasks,Alpha&#39;,&#39;False&#39;)"));
            Assert.Equal(!listed, html.Contains("too busy"));
        }
    }

    /// <summary>The task XML edits of TaskConfigurationFile</summary>
    [Collection("site")]
    public class TaskConfigurationFileTests
    {
        private readonly FakeService service;

        public TaskConfigurationFileTests(Site site)
        {
            service = site.Service;
            service.Reset();
            // This class uses no session, so the service address is set on the global config that
            // TaskConfigurationFile reads.
            SPGlobalVariables.SPConfig["SPServiceIP"] = service.Url;
        }

        private static XmlDocument Xml(TaskConfigurationFile tcf)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(tcf.ReturnXmlContent());
            return doc;
        }

        private static XmlNode IPO(XmlDocument doc, string name)
        {
            // Only IPOs have a type child, so the task element itself never matches.
            return doc.SelectSingleNode("//*[type and name='" + name + "']");
        }

        [Fact]
        public void UpdatingTheWatchFolderReplacesSourceMasksTriggersAndVariables()
        {
            TaskConfigurationFile tcf = new TaskConfigurationFile(FakeService.Task("Alpha"), false);
            // The time trigger has an empty value and is expected not to appear; only
            // func_var_file_limit remains.
            string[,] triggers = { { "func_var_time", "", "TIME", "GREATER_THAN_OR_EQUAL", "OR" }, { "func_var_file_limit", "5", "INT", "GREATER_THAN_OR_EQUAL", "OR" } };
            string[,] variables = { { "func_var_bool_recursive", "True", "BOOL", "", "" } };
            // The single pdf mask is replaced by txt and doc, in that order.
            tcf.UpdateExistingInput("FAInput_Folder", "Watch Folder", "Alpha", "/data/in", new[] { "txt", "doc" }, triggers, variables);

            XmlNode input = IPO(Xml(tcf), "Watch Folder");
            Assert.Equal("/data/in", input["source"].InnerText);
            Assert.Equal(new[] { "txt", "doc" }, input.SelectNodes("filematches/filematch/variable[name='func_var_file_extension']/value").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal(new[] { "func_var_file_limit" }, input.SelectNodes("triggers/trigger/variable/name").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("True", input.SelectSingleNode("variables/variable[name='func_var_bool_recursive']/value").InnerText);
        }

        [Fact]
        public void NewIPOsAreNamedAsTheServiceNamesTheirType()
        {
            TaskConfigurationFile tcf = new TaskConfigurationFile(FakeService.Task("Alpha"), false);
            // The copy made with true takes its source, PDF, from "Printer". The original plus two
            // new nodes makes three.
            tcf.CreateNewIPONode("Alpha", "FAOutput_PrinterCombi", "", false, false);
            tcf.CreateNewIPONode("Alpha", "FAOutput_PrinterCombi", "Printer", true, false);
            Assert.Equal(3, tcf.HowManyIPOInstances("Alpha", "FAOutput_PrinterCombi", ""));
            Assert.NotNull(IPO(Xml(tcf), "Printer_1"));
            Assert.Equal("PDF", IPO(Xml(tcf), "Printer_2")["source"].InnerText);
            tcf.DeleteIPO("FAOutput_PrinterCombi", "Printer_1");
            Assert.Equal(2, tcf.HowManyIPOInstances("Alpha", "FAOutput_PrinterCombi", ""));
        }

        [Fact]
        public void RenamingATaskMovesItsFolders()
        {
            TaskConfigurationFile tcf = new TaskConfigurationFile(FakeService.Task("Alpha"), false);
            tcf.UpdateTaskName("Omega", false);
            // UpdateTaskName only renames the task. The folders change from /Alpha/ to /Omega/
            // only through this call.
            tcf.UpdateProcessFoldersToNewTaskName(new[] { "inputs", "processes", "outputs" }, "Omega", false, true);
            XmlDocument doc = Xml(tcf);
            Assert.Equal("Omega", doc.DocumentElement["name"].InnerText);
            Assert.Equal("/var/spool/sp/Omega/in", IPO(doc, "Watch Folder")["processfolder"].InnerText);
        }

        [Theory]
        [InlineData("File Size (Largest First)", "func_var_file_file_size_bytes", "False")]
        [InlineData("File Name (A-Z)", "func_var_file_name_without_extension", "True")]
        [InlineData("Default", "0", "True")]
        public void SortOrderTextSetsTheBatchSorter(string text, string variable, string ascending)
        {
            TaskConfigurationFile tcf = new TaskConfigurationFile(FakeService.Task("Alpha"), false);
            tcf.UpdateTaskSortOrder(text);
            XmlNode sorter = IPO(Xml(tcf), "Batch Sorter");
            Assert.Equal(variable, sorter.SelectSingleNode("variables/variable[name='func_var_batch_order_by_variable']/value").InnerText);
            Assert.Equal(ascending, sorter.SelectSingleNode("variables/variable[name='func_var_batch_order_ascending']/value").InnerText);
        }

        [Fact]
        public void TheAdvancedEditorSendsEachEditToTheService()
        {
            // Built from a task name, it loads the task from the service and sends each edit back.
            TaskConfigurationFile tcf = new TaskConfigurationFile("Alpha", false, true, false);
            tcf.UpdateSingleVariableValue("FAOutput_FailedFolder", "Failed Files", null, "source", "/data/failed", false, false);
            Assert.Contains("<source>/data/failed</source>", service.Bodies["http_func_config_set/Alpha"]);
        }

        [Fact]
        public void VariableRowsAreEditedByPosition()
        {
            TaskConfigurationFile tcf = new TaskConfigurationFile(FakeService.Task("Alpha"), false);
            XmlNode[,] rows = tcf.PopulateCurrentTaskVariables("FAInput_Folder", "Watch Folder", "filematches");
            // The columns are in this order, so column 1 of each row is the value.
            Assert.Equal(new[] { "Name", "Value", "Type", "Logic", "GroupLogic" }, tcf.ReturnValidVariableColumns());
            Assert.Equal("pdf", rows[0, 1].InnerText);
            tcf.UpdateVariableChildNodes("FAInput_Folder", "Watch Folder", new[] { "filematches", "filematch" }, "func_var_file_extension", 0,
                                         new string[,] { { "func_var_file_extension", "tif", "STRING", "EQUALS", "OR" } });
            // No func_var_file_name row exists at position 5, so nothing is deleted.
            tcf.DeleteVariableNode("FAInput_Folder", "Watch Folder", "filematches", "func_var_file_name", 5);
            Assert.Equal("tif", tcf.PopulateCurrentTaskVariables("FAInput_Folder", "Watch Folder", "filematches")[0, 1].InnerText);
            tcf.DeleteVariableNode("FAInput_Folder", "Watch Folder", "filematches", "func_var_file_extension", 0);
            // Deleting the only mask leaves no rows.
            Assert.Equal(0, tcf.PopulateCurrentTaskVariables("FAInput_Folder", "Watch Folder", "filematches").GetLength(0));
        }
    }
}

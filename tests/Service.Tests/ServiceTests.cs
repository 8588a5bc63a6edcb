/*
 * Drives the running service over HTTP through the shared ServiceFixture, which xUnit builds once
 * for this class and passes to the constructor. Every test therefore talks to the same service and
 * the same task folders under /usr/share/SilentPrint3/tasks. Answers are parsed as XML and checked
 * element by element. Tests that add tasks give them svc_test_ names and remove them either in
 * finally blocks or at the end of the test. Some tests also reach into the service object
 * directly, to make its parser busy or to set its kill time, and restore that state afterwards.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// Each function family tried over HTTP against the running service, as the web client and
    /// tray call it: http://host:port/function/arg/...
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// The one fixture instance shared by all tests in the class, so any state a test changes
        /// on the service must be put back.
        /// </summary>
        private readonly ServiceFixture f;

        public ServiceTests(ServiceFixture fixture)
        {
            f = fixture;
        }

        private XElement blankTask(string sName)
        {
            // The assert prints the whole answer when tasks is missing, so a failed template
            // request shows what came back. The task element is renamed in place and returned for
            // posting as a new task.
            XElement r = f.Get("http_func_get_blank_task_template");
            Assert.True(r.Element("tasks") != null, r.ToString());
            XElement x = r.Element("tasks").Element("task");
            x.Element("name").Value = sName;
            return x;
        }

        /// <summary>
        /// The task's worker removes its folder after the delete; a folder it leaves is removed
        /// here so later runs do not load the task.
        /// </summary>
        private void deleteTask(string sName)
        {
            // The delete request's answer is not checked. WaitFor polls up to 150 times, 100 ms
            // apart, for the folder to vanish, and the folder is deleted recursively only when it
            // is still there after that.
            f.Get("http_func_config_delete/" + sName);
            string sFolder = "/usr/share/SilentPrint3/tasks/" + sName;
            if (!ServiceFixture.WaitFor(() => !System.IO.Directory.Exists(sFolder)))
            {
                System.IO.Directory.Delete(sFolder, true);
            }
        }

        [Fact]
        public void Handshake_AnswersWithTheServiceClass()
        {
            // Any argument after the function name is accepted. The answer names the handshake and
            // the service's class.
            XElement r = f.Get("http_func_handshake/anything");

            Assert.Equal("Client Service Handshake", r.Attribute("name").Value);
            Assert.Equal("FARemoteService_SilentPrint_Business", r.Element("name").Value);
        }

        [Fact]
        public void Answers_AreForTheServicesOwnPagesOnly()
        {
            using (System.Net.WebClient w = new System.Net.WebClient())
            {
                string sOwn = f.BaseUrl.TrimEnd('/');
                // With the service's own base URL as Origin, the handshake answers and
                // Access-Control-Allow-Origin echoes that origin. From any other origin, the body
                // must not hold the handshake text.
                w.Headers["Origin"] = sOwn;
                Assert.Contains("Client Service Handshake", w.DownloadString(f.BaseUrl + "http_func_handshake/up"));
                Assert.Equal(sOwn, w.ResponseHeaders["Access-Control-Allow-Origin"]);

                w.Headers["Origin"] = "http://localhost:8080";
                Assert.DoesNotContain("Client Service Handshake", w.DownloadString(f.BaseUrl + "http_func_handshake/up"));
            }
        }

        [Fact]
        public void List_NamesTheRegisteredFunctions_AndManDescribesOne()
        {
            string[] listed = f.Get("http_func_list").Elements("func").Select(e => e.Value).ToArray();

            Assert.Contains("http_func_tasks_get", listed);
            Assert.Contains("http_func_licence_check", listed);
            Assert.Contains("http_func_get_paper_sizes_by_printer", listed);
            // The count is exact, so registering or removing a function changes what this test
            // expects.
            Assert.Equal(50, listed.Length);

            XElement man = f.Get("http_func_man/http_func_tasks_get");
            Assert.Equal("http_func_tasks_get", man.Element("func").Element("funcName").Value);
        }

        [Fact]
        public void UnknownFunction_GetsTheAboutPage()
        {
            // An unregistered function is answered with an HTML body whose h2 is the service
            // title, not with an error element.
            XElement r = f.Get("http_func_no_such_function");

            Assert.Equal("body", r.Name.LocalName);
            Assert.Equal("SilentPrint3 Service", r.Element("h2").Value);
        }

        [Fact]
        public void BusyParser_AnswersBusy()
        {
            // freeUpParser runs in finally so that the shared service is not left busy for the
            // other tests.
            f.Service.makeParserBusy();
            try
            {
                Assert.Equal("busy", f.Get("http_func_status").Name.LocalName);
            }
            finally
            {
                f.Service.freeUpParser();
            }
        }

        [Fact]
        public void ConfigAdd_Get_Delete_OfABlankTask()
        {
            XElement added = f.Post("http_func_config_add/svc_test_cfg", blankTask("svc_test_cfg").ToString());
            Assert.Equal("Added", added.Element("Task").Value);

            XElement tasks = f.Get("http_func_tasks_get/svc_test_cfg");
            Assert.Equal("False", tasks.Element("task").Element("reserved").Value);

            XElement config = f.Get("http_func_config_get/svc_test_cfg");
            Assert.Equal("svc_test_cfg", config.Element("task").Element("name").Value);
            // The blank template's task is expected to carry exactly five outputs once added.
            Assert.Equal(5, config.Element("task").Element("outputs").Elements().Count());

            // Each name after the function is deleted in turn. The existing task answers Deleted
            // and the unknown svc_test_none answers deletednot, in the order the names were given.
            XElement deleted = f.Get("http_func_config_delete/svc_test_cfg/svc_test_none");
            Assert.Equal(new[] { "Deleted", "deletednot" }, deleted.Elements("Task").Select(e => e.Value).ToArray());
            // The folder is removed after the answer is sent, so its absence is polled for.
            Assert.True(ServiceFixture.WaitFor(() => !System.IO.Directory.Exists("/usr/share/SilentPrint3/tasks/svc_test_cfg")));
        }

        [Fact]
        public void ConfigAdd_OfAHeldName_AddsItRenamed()
        {
            f.Post("http_func_config_add/svc_test_twice", blankTask("svc_test_twice").ToString());
            // Adding under a name that is already held answers renamed and carries the new name in
            // the taskName attribute. config_get on that name must then return a task carrying it.
            XElement again = f.Post("http_func_config_add/svc_test_twice", blankTask("svc_test_twice").ToString());

            Assert.Equal("renamed", again.Element("Task").Value);
            string sNewName = again.Element("Task").Attribute("taskName").Value;
            Assert.NotEqual("svc_test_twice", sNewName);
            Assert.Equal(sNewName, f.Get("http_func_config_get/" + sNewName).Element("task").Element("name").Value);

            // Both tasks are removed: the first under its own name and the copy under the name the
            // service chose.
            deleteTask("svc_test_twice");
            deleteTask(sNewName);
        }

        [Fact]
        public void ConfigSet_OfANewName_AddsIt()
        {
            try
            {
                XElement r = f.Post("http_func_config_set/svc_test_set", blankTask("svc_test_set").ToString());

                // Casting an XElement to string yields null when the element is missing. A missing
                // Task element therefore fails the comparison instead of throwing.
                Assert.Equal("Added", (string)r.Element("Task"));
                Assert.Equal("svc_test_set", f.Get("http_func_config_get/svc_test_set").Element("task").Element("name").Value);
            }
            finally
            {
                deleteTask("svc_test_set");
            }
        }

        [Theory]
        [InlineData("http_func_config_add", "http_message_no_parameter_supplied")]
        [InlineData("http_func_config_get/svc_test_no_such_task", "Http message unhandled http exception")]
        public void BadCall_GetsTheErrorMessage(string sPath, string sMessageStart)
        {
            // Both rows post an empty body. config_add without a task name gets the no-parameter
            // message, and config_get of a task that does not exist gets the unhandled exception
            // text. The start of the message is compared ignoring case.
            XElement r = f.Post(sPath, "");

            Assert.StartsWith(sMessageStart, r.Element("message").Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unlicensed (nothing passes a licence here), a started task gets the prepper as its first
        /// output.
        /// </summary>
        [Fact]
        public void TaskStart_RunsTheTaskWithThePrepperFirst_TaskStopStopsIt_AndItStartsAgain()
        {
            f.Post("http_func_config_add/svc_test_run", blankTask("svc_test_run").ToString());
            try
            {
                f.Get("http_func_task_start/svc_test_run");
                // Starting is not finished when the request returns, so the running flag is polled
                // through tasks_get.
                Assert.True(ServiceFixture.WaitFor(() => f.Get("http_func_tasks_get/svc_test_run").Element("task").Element("running").Value == "True"));

                // The fixture runs the service in this process, so FATaskHandler.prepper() can be
                // read directly. It must be true, and tasks_status then lists File Prepper as the
                // task's first output.
                Assert.True(FATaskHandler.prepper());
                XElement status = f.Get("http_func_tasks_status").Element("tasks").Elements("Task").First(t => t.Attribute("taskName").Value == "svc_test_run");
                Assert.Equal("File Prepper", status.Element("outputs").Element("output").Attribute("Name").Value);

                f.Get("http_func_task_stop/svc_test_run");
                Assert.True(ServiceFixture.WaitFor(() => f.Get("http_func_tasks_get/svc_test_run").Element("task").Element("running").Value == "False"));

                // Started again with its prepper, the task is still within the Business limits.
                f.Get("http_func_task_start/svc_test_run");
                Assert.True(ServiceFixture.WaitFor(() => f.Get("http_func_tasks_get/svc_test_run").Element("task").Element("running").Value == "True"));
                // This second stop is not waited on; deleteTask in finally removes the task.
                f.Get("http_func_task_stop/svc_test_run");
            }
            finally
            {
                deleteTask("svc_test_run");
            }
        }

        [Fact]
        public void InManualBatch_LandsInTheTasksServerFolder_AndANameLeavingItIsRefused()
        {
            f.Post("http_func_config_add/svc_test_batch", blankTask("svc_test_batch").ToString());
            try
            {
                XElement r = f.Post("http_func_in_manual_batch", "<batches><task name=\"svc_test_batch\"><batch name=\"b1\" /></task></batches>");
                Assert.Equal("files Added", r.Element("Task").Value);
                // The batch name is joined to the task name under the task's srv/in folder, so b1
                // is written as _svc_test_batchb1.spb there.
                Assert.True(System.IO.File.Exists("/usr/share/SilentPrint3/tasks/svc_test_batch/srv/in/_svc_test_batchb1.spb"));

                // A name holding /../ would point outside that folder. The request is refused with
                // the unhandled exception text followed by batch.
                XElement bad = f.Post("http_func_in_manual_batch", "<batches><task name=\"svc_test_batch\"><batch name=\"/../../b2\" /></task></batches>");
                Assert.StartsWith("Http message unhandled http exception: batch", bad.Element("message").Value);
            }
            finally
            {
                deleteTask("svc_test_batch");
            }
        }

        [Fact]
        public void Status_And_ServiceStatus_Answer()
        {
            Assert.NotNull(f.Get("http_func_status").Element("Status"));
            Assert.Contains(f.Get("http_func_service_status").Element("service").Value, new[] { "UNSTARTED", "STARTED", "ERRORED" });
        }

        [Fact]
        public void Licence_IsNotLicensed_AndActivationIsRefused()
        {
            // The fixture points the licence address at a port where nothing listens. Neither
            // status call may report LICENCED, and activation answers with an error element.
            Assert.NotEqual("LICENCED", f.Get("http_func_get_lic_status").Element("licence").Value);
            Assert.NotEqual("LICENCED", f.Get("http_func_licence_check").Element("Status").Value);
            Assert.NotNull(f.Get("http_func_licence_activate").Element("error"));
        }

        [Fact]
        public void SetMem_SetsTheHandlersAllocation()
        {
            // The value is sent as the only argument and must appear in the report.
            XElement r = f.Get("http_func_set_mem/64000000");

            Assert.Contains("64000000", r.Element("report").Value);
        }

        [Fact]
        public void Catalogues_ListTheIPOTypesAndPrinterSources()
        {
            string[] ipos = f.Get("http_func_get_IPONames").Elements("func").Select(e => e.Value).ToArray();
            Assert.Contains("FAInput_Folder", ipos);
            Assert.Contains("FAOutput_PrinterCombi", ipos);

            // PDF is passed as the printer name, and the first source listed must be Default.
            XElement sources = f.Get("http_func_get_all_printer_sources/PDF").Element("sources");
            Assert.Equal("Default", sources.Elements("name").First().Value);
        }

        [Fact]
        public void KillService_SetsTheKillTime()
        {
            try
            {
                // The argument 3600 must put the kill time, read back directly from the service,
                // between 59 and 61 minutes from now.
                XElement r = f.Get("http_func_kill_service/3600");

                Assert.NotNull(r.Element("killtime"));
                Assert.InRange(f.Service.getKillTime() - DateTime.Now, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));
            }
            finally
            {
                // Pushed far into the future in finally, so the shared service is not left with a
                // kill time an hour away while other tests run. The fixture's Dispose sets it to
                // now when the service stops.
                f.Service.setKillTime(new DateTime(9999, 12, 30));
            }
        }
    }
}

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using SilentPrintSystemTray;
using SilentPrintSystemTray.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tray.Tests
{
    /// <summary>
    /// The tray keeps its state in static members of Program. Test parallelization is off for the
    /// assembly so tests do not overwrite each other's message, icon or configuration.
    /// </summary>
    public class TrayTests
    {
        /// <summary>
        /// A loopback address on port 9, where no service is expected to answer. It is used by
        /// tests that must not reach one.
        /// </summary>
        private const string NoService = "http://127.0.0.1:9/";

        /// <summary>
        /// Sizes are a=10, b=30, c=20 and ages a=1h, b=2h, c=3h. By these, 1 and 2 list the files
        /// by name up and down, 3 and 4 by last-write time from oldest and from newest, 5 and 6 by
        /// size up and down, and 7 and 8 by extension up and down.
        /// </summary>
        [Theory]
        [InlineData(1, "a.pdf,b.txt,c.doc")]
        [InlineData(2, "c.doc,b.txt,a.pdf")]
        [InlineData(3, "c.doc,b.txt,a.pdf")]
        [InlineData(4, "a.pdf,b.txt,c.doc")]
        [InlineData(5, "a.pdf,c.doc,b.txt")]
        [InlineData(6, "b.txt,c.doc,a.pdf")]
        [InlineData(7, "c.doc,a.pdf,b.txt")]
        [InlineData(8, "b.txt,a.pdf,c.doc")]
        public void BatchOrder_request_answers_the_files_in_the_order_asked(int order, string expected)
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                // name, size, last written
                string a = tray.MakeFile("a.pdf", 10, DateTime.Now.AddHours(-1));
                string b = tray.MakeFile("b.txt", 30, DateTime.Now.AddHours(-2));
                string c = tray.MakeFile("c.doc", 20, DateTime.Now.AddHours(-3));

                // "17" is the request's key. The answer is read back under it with Results("17").
                tray.Request("BatchOrder,17," + order + "," + b + "," + a + "," + c);

                Assert.Equal("BatchOrder," + string.Join(",", expected.Split(',').Select(n => Path.Combine(tray.InFolder, n))), tray.Results("17"));
                // The dialogue file is emptied once the request is served, so it is not run twice.
                Assert.Equal("", File.ReadAllText(tray.DialogueFile));
            }
        }

        [Fact]
        public void BatchProcess_request_posts_each_file_to_the_task_and_removes_what_was_sent()
        {
            using (Listener service = new Listener(Listener.FreePort()))
            using (TrayUnderTest tray = new TrayUnderTest(service.Url))
            {
                service.Replies["http_func_in_manual_batch"] = "<result><Task name=\"Scan\">files Added</Task></result>";
                string a = tray.MakeFile("a.pdf", 10, DateTime.Now);
                string b = tray.MakeFile("b.txt", 3, DateTime.Now);
                // The batch's file list, named after the batch. It is expected to be removed along
                // with the files it names.
                string list = Path.Combine(tray.Root, "Job_Files", "batch1.txt");
                File.WriteAllText(list, a + "," + b);

                tray.Request("BatchProcess,batch1,Scan,true,true," + a + "," + b);

                // Sending happens after Request returns, so the test waits for the files and the
                // list to disappear.
                Assert.True(TrayUnderTest.WaitFor(() => !File.Exists(a) && !File.Exists(b) && !File.Exists(list)));
                var posts = service.Bodies("http_func_in_manual_batch").Select(XElement.Parse).ToList();
                // One post per file. The second carries b.txt as number 2 of a total of 2.
                Assert.Equal(2, posts.Count);
                XElement batch = posts[1].Element("task").Element("batch");
                Assert.Equal("Scan", (string)posts[1].Element("task").Attribute("name"));
                Assert.Equal("batch1", (string)batch.Attribute("name"));
                Assert.Equal("2", (string)batch.Attribute("number"));
                Assert.Equal("2", (string)batch.Attribute("total"));
                Assert.Equal("b.txt", (string)batch.Element("file").Attribute("name"));
                // The file data is base64. The 3-byte b.txt is expected to arrive as "xxx".
                Assert.Equal("xxx", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)batch.Element("file").Element("data"))));
            }
        }

        [Fact]
        public void Updatestartup_request_creates_and_removes_the_startup_shortcut()
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                // The shortcut lives in the all-users startup folder, so this needs rights to
                // write there.
                string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), "SilentPrint3 Client.lnk");

                tray.Request("updatestartup,true");
                Assert.True(File.Exists(shortcut));

                tray.Request("updatestartup,false");
                Assert.False(File.Exists(shortcut));
            }
        }

        [Fact]
        public void Unrecognised_request_is_reported_and_cleared()
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                // "printnow" is not a known request. It is reported and the dialogue file is still
                // cleared.
                tray.Request("printnow,3");

                Assert.StartsWith("An unrecognised value has been found in", Program.strLastMessageShown);
                Assert.Equal("", File.ReadAllText(tray.DialogueFile));
            }
        }

        [Theory]
        [InlineData("Started", "SilentPrint3_Icon___Green")]
        [InlineData("Stopped", "SilentPrint3_Icon___Red")]
        [InlineData("Paused", "SilentPrint3_Icon___Orange")]
        public void Status_poll_shows_the_service_state_in_the_icon(string status, string icon)
        {
            using (Listener service = new Listener(Listener.FreePort()))
            using (TrayUnderTest tray = new TrayUnderTest(service.Url))
            {
                service.Replies["http_func_status"] = "<result><Status>" + status + "</Status></result>";

                tray.Call("tmr_Tick", null, EventArgs.Empty);

                Icon expected = (Icon)typeof(Resources).GetProperty(icon, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                // The icon is judged by the single pixel at (8,8). The three status icons must
                // differ there for this to tell them apart.
                Assert.Equal(expected.ToBitmap().GetPixel(8, 8), Program.ni.Icon.ToBitmap().GetPixel(8, 8));
            }
        }

        [Fact]
        public void Status_poll_shows_the_licence_status_the_service_gives()
        {
            using (Listener service = new Listener(Listener.FreePort()))
            using (TrayUnderTest tray = new TrayUnderTest(service.Url))
            {
                service.Replies["http_func_status"] = "<Return><Status>Started</Status></Return>";
                // as the service answers unlicensed: an empty message
                service.Replies["http_func_licence_check"] = "<Return Name=\"Licence Check\"><Status>UNLICENCED</Status><message></message><email>unlicenceduser</email><expiry></expiry></Return>";

                tray.Call("tmr_Tick", null, EventArgs.Empty);
                tray.Call("tmr_Tick", null, EventArgs.Empty);

                Assert.Equal("Current licence status is UNLICENCED\n\nThis installation is running in trial mode and so will include a watermark on all output.", Program.strLastMessageShown);
                Assert.Equal("red", Program.SPLicence.sStatusColor);

                // A LICENCED status carrying the non-local access message is not taken as
                // licensed. It reads as Undetermined.
                service.Replies["http_func_licence_check"] = "<Return><Status>LICENCED</Status><message>Non-local access to service prohibited.</message></Return>";
                Program.SPLicence.GetLicenceStatus();
                Assert.Equal("Undetermined", Program.SPLicence.sLicenceStatusDescription);
            }
        }

        [Theory]
        [InlineData("openwebpage,http://127.0.0.1:8080/Default.aspx?button=btnLicence", "http://127.0.0.1:8080/Default.aspx?button=btnLicence", "")]
        [InlineData("openwebpage,ftp://127.0.0.1/guide.pdf", null, "Unable to open ftp://127.0.0.1/guide.pdf as it is not a valid web page address")]
        public void Openwebpage_request_hands_a_web_address_to_the_desktops_opener(string request, string opened, string shown)
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                string record = tray.RecordOpenedPages();
                tray.Request(request);

                Assert.Equal(shown, Program.strLastMessageShown);
                if (opened != null)
                {
                    // The page is opened after Request returns, so the test waits for the record.
                    // For the ftp address nothing is opened and no record appears.
                    Assert.True(TrayUnderTest.WaitFor(() => File.Exists(record)));
                }
                Assert.Equal(opened, File.Exists(record) ? File.ReadAllText(record).Trim() : null);
            }
        }

        [Fact]
        public void Requests_within_two_seconds_of_the_last_are_served_on_a_later_tick_of_the_dialogue_timer()
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                string record = tray.RecordOpenedPages();
                // The dialogue timer is switched on so that deferred requests are picked up on its
                // later ticks.
                tray.Icon.tmrDialogue.Enabled = true;
                string[] pages = { "http://127.0.0.1:8080/home", "http://127.0.0.1:8080/downloads", "http://127.0.0.1:8080/help" };

                // the web client writes each request over the last; each is written once the tray has taken the one before
                for (int i = 0; i < pages.Length; i++)
                {
                    File.WriteAllText(tray.DialogueFile, "openwebpage," + pages[i] + "\r\n");
                    // Each write replaces the last one, so the wait for i + 1 lines shows no
                    // request was lost while the previous one was still within two seconds.
                    Assert.True(TrayUnderTest.WaitFor(() => File.Exists(record) && File.ReadAllLines(record).Length == i + 1), "not opened: " + pages[i]);
                }
                Assert.Equal(pages, File.ReadAllLines(record));
            }
        }

        [Theory]
        [InlineData("StartService", "http_func_start", "<result><Status>Started</Status></result>", "")]
        [InlineData("StopService", "http_func_stop", "<result><Status>Stopped</Status></result>", "")]
        [InlineData("StartService", "http_func_start", "<result><Status>Stopped</Status></result>", "It has not been possible to start the SilentPrint Service")]
        [InlineData("StopService", "http_func_stop", "<result><error>No task is running</error></result>", "No task is running")]
        public void Start_and_stop_all_report_what_the_service_answered(string menu, string function, string reply, string shown)
        {
            using (Listener service = new Listener(Listener.FreePort()))
            using (TrayUnderTest tray = new TrayUnderTest(service.Url))
            {
                service.Replies[function] = reply;

                tray.Call(menu, null, EventArgs.Empty);

                // Each menu action posts exactly once.
                Assert.Single(service.Bodies(function));
                // A Stopped reply to a start gives the tray's own message. An <error> reply is
                // shown as its text.
                Assert.Equal(shown, Program.strLastMessageShown);
            }
        }

        [Fact]
        public void Port_finder_moves_the_service_address_to_the_port_answering_the_handshake()
        {
            // The service answers on 7183 when it runs; otherwise the test answers there as it does.
            Listener handshake = null;
            try
            {
                // If the running service already holds 7183, this listener fails and the exception
                // is ignored. The service then answers the handshake itself.
                handshake = new Listener(7183);
                handshake.Replies["http_func_handshake"] = "<result name=\"client service handshake\" />";
            }
            catch (HttpListenerException)
            {
            }
            catch (SocketException)
            {
            }
            try
            {
                // The tray starts at a free port where nothing answers, so the finder has to move
                // it.
                using (TrayUnderTest tray = new TrayUnderTest("http://127.0.0.1:" + Listener.FreePort() + "/"))
                {
                    bool bRestart = false;
                    string strFinalURL = "";

                    bool bFound = new TrayPortFinder().FindServicePort(Program.Configuration.SPServiceIP, ref bRestart, ref strFinalURL, false);

                    Assert.True(bFound);
                    // The address changed, so the finder asks for a restart.
                    Assert.True(bRestart);
                    Assert.Equal("http://127.0.0.1:7183/", strFinalURL);
                    // The new address is also written to the tray's configuration file.
                    Assert.Equal(strFinalURL, new TestConfig(tray.ConfigPath)["SPServiceIP"]);
                }
            }
            finally
            {
                if (handshake != null)
                {
                    handshake.Dispose();
                }
            }
        }

        [Theory]
        [InlineData("<result name=\"client service handshake\" />", true)]
        [InlineData("<error>This version of the service does not accept this client</error>", true)]
        [InlineData("<message>Non-local access to service prohibited.</message>", true)]
        [InlineData("<busy><Return>Printing</Return></busy>", true)]
        [InlineData("<result name=\"service status\" />", false)]
        [InlineData("<html>Not found</html>", false)]
        [InlineData("Not found", false)]
        public void Port_finder_takes_these_replies_for_the_service(string reply, bool isService)
        {
            // The private method is reached by name through reflection, so renaming it breaks this
            // test.
            MethodInfo check = typeof(TrayPortFinder).GetMethod("CheckForServiceResponse", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(isService, (bool)check.Invoke(new TrayPortFinder(), new object[] { reply }));
        }

        [Fact]
        public void Installer_mode_writes_the_addresses_web_root_and_hosting_to_the_configuration()
        {
            using (TrayUnderTest tray = new TrayUnderTest(NoService))
            {
                typeof(Program).GetMethod("UpdateConfigurationFile", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { "127.0.0.2", "http://127.0.0.1:7190/", "/srv/site", "true" });

                TestConfig saved = new TestConfig(tray.ConfigPath);
                Assert.Equal("127.0.0.2", saved["hostIP"]);
                Assert.Equal("http://127.0.0.1:7190/", saved["SPServiceIP"]);
                // The web root is saved with a backslash added: "/srv/site" becomes "/srv/site\".
                Assert.Equal("/srv/site\\", saved["WebRoot"]);
                Assert.Equal("true", saved["VirtualHosting"]);
            }
        }
    }
}

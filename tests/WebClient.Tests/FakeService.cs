using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebClient.Tests
{
    /// <summary>
    /// Answers the page's calls on 127.0.0.1 with replies shaped as the service writes them
    /// (004 Native/Net/FARemoteService.cs and Functions/Templates) and records each call.
    /// </summary>
    public class FakeService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, string> Bodies = new Dictionary<string, string>();
        public readonly Dictionary<string, Func<string, string>> Replies = new Dictionary<string, Func<string, string>>();
        public readonly Queue<string> Busy = new Queue<string>();

        public FakeService()
        {
            // Port 0 lets the system pick a free port, which is released so HttpListener can bind
            // it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Replies are filled before the serving thread starts, so the first call finds them.
            Reset();
            // A background thread does not keep the test process alive if Dispose is never
            // reached.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Reset()
        {
            // Calls, Bodies and Busy are shared with the serving thread under the Calls lock.
            // Replies is read without it, so change replies only between requests.
            lock (Calls) { Calls.Clear(); Bodies.Clear(); Busy.Clear(); }
            Replies.Clear();
            // With this default name PageTests expect "(Business)" on the About screen. The
            // advanced editor test swaps in an Enterprise name.
            Replies["http_func_handshake"] = a => "<return name=\"Client Service Handshake\"><name>FARemoteService_SilentPrint_Business</name></return>";
            // Each pair is name and running flag: Alpha is stopped and Beta is running.
            Replies["http_func_tasks_get"] = a => TaskList(new[] { "Alpha", "False" }, new[] { "Beta", "True" });
            Replies["http_func_status"] = a => "<return name=\"SilentPrint3 Service\"><status>Started</status></return>";
            Replies["http_func_licence_check"] = a => "<return name=\"http_func_licence_check\"><status>unlicenced</status><email /><expiry /></return>";
            // a is the rest of the path after the function name, here the task name.
            Replies["http_func_config_get"] = a => "<return>" + Task(a) + "</return>";
            Replies["http_func_get_blank_task_template"] = a => "<return><tasks>" + Task(a) + "</tasks></return>";
            Replies["http_func_get_all_local_printers"] = a => "<return name=\"http_func_get_all_local_printers\"><printers><name>PDF</name></printers></return>";
            Replies["http_func_get_paper_sizes_by_printer"] = a => "<return><printer name=\"PDF\"><size>A4</size><size>Letter</size></printer></return>";
            Replies["http_func_get_all_printer_sources"] = a => "<return><sources><name>Default</name><name>Tray 1</name></sources></return>";
            Replies["http_func_get_input_supported_file_types"] = a => "<return><type>pdf</type><type>txt</type></return>";
            Replies["http_func_local_directory_check"] = a => "<return><rights><right>EXISTS</right><right>READABLE</right><right>WRITABLE</right></rights></return>";
            Replies["http_func_config_add"] = a => "<return><Task taskName=\"" + a + "\">Added</Task></return>";
            Replies["http_func_config_set"] = a => "<return><Task taskName=\"" + a + "\">Updated</Task></return>";
            Replies["http_func_config_delete"] = a => "<return><Task>Deleted</Task></return>";
            Replies["http_func_about"] = a => "<return name=\"SilentPrint3 Service\"><Name>SilentPrint3 Service</Name><Version>3.0.1</Version><Copyright>Copyright 2026</Copyright><Framework>MireTra<Version>1.0.0</Version></Framework></return>";
            foreach (string f in new[] { "http_func_start", "http_func_stop" })
                Replies[f] = a => "<return><status>" + (Calls.Last().StartsWith("http_func_start") ? "Started" : "Stopped") + "</status></return>";
            Replies["http_func_get_log"] = a => "<log Name=\"Alpha\"><line><date>2026-01-01</date><level>ERROR</level><message>Line one</message></line></log>";
            Replies["http_func_logging_task"] = a => "<return><report>Logging set: " + a + "</report></return>";
            Replies["http_func_get_temp_password_lic"] = a => "<return><result>temp</result></return>";
            Replies["http_func_set_credentials"] = a => "<return><report>ok</report></return>";
            Replies["http_func_licence_activate"] = a => "<return><error>The licence server refused the request</error></return>";
            Replies["http_func_licence_deactivate"] = a => "<return><error>The licence server refused the request</error></return>";
            Replies["http_func_get_IPONames"] = a => "<return><func type=\"input\">FAInput_Folder</func><func type=\"process\">FAProcess_BatchFileSort</func><func type=\"output\">FAOutput_PrinterCombi</func><func type=\"output\">FAOutput_FailedFolder</func></return>";
            // Only the part of a before the first slash is used, as the IPO type.
            Replies["http_func_get_blank_IPO"] = a => "<return>" + Output(a.Split('/')[0], "Blank", "", "/tmp/Blank Task") + "</return>";
            Replies["http_func_get_example_file_vars"] = a => "<return><file><variables><variable><name>func_var_file_name</name><value>ExampleFile.pdf</value><type>STRING</type></variable>" +
                "<variable><name>func_var_file_extension</name><value>pdf</value><type>STRING</type></variable></variables></file></return>";
            Replies["http_func_possible_enums"] = a => "<return><enum name=\"FAMatchLogic\"><value>EQUALS</value><value>CONTAINS</value></enum><enum name=\"FAGroupLogic\"><value>AND</value><value>OR</value></enum></return>";
        }

        public string[] CallsTo(string function)
        {
            // An exact name or a name followed by "/" matches, so "http_func_task" does not match
            // "http_func_tasks_get".
            lock (Calls) return Calls.Where(c => c == function || c.StartsWith(function + "/")).ToArray();
        }

        /// <summary>
        /// With no arguments, the reply holds no tasks. Reserved is always False and status always
        /// OK.
        /// </summary>
        public static string TaskList(params string[][] tasks)
        {
            return "<return name=\"http_func_tasks_get\">" + string.Concat(tasks.Select(t =>
                "<task><name>" + t[0] + "</name><running>" + t[1] + "</running><reserved>False</reserved><status>OK</status></task>")) + "</return>";
        }

        public static string Output(string type, string name, string source, string folder)
        {
            // FAInput gives input, FAProcess gives process, and any other type gives output.
            string section = type.StartsWith("FAInput") ? "input" : type.StartsWith("FAProcess") ? "process" : "output";
            // Task edits this text by string Replace on "<variables>" and "<filematch />", so
            // those exact markers must stay.
            return "<" + section + "><type>" + type + "</type><name>" + name + "</name><processfolder>" + folder + "</processfolder><source>" + source +
                   "</source><filematches><filematch /></filematches><triggers><trigger /></triggers><variables>" +
                   "<variable><name>func_var_bool_overwrite</name><value>False</value><type>BOOL</type></variable></variables></" + section + ">";
        }

        /// <summary>A task as the service's template makes it (FATask_SP_Business)</summary>
        public static string Task(string name)
        {
            // Each IPO folder is the task folder plus a suffix, e.g. "Alpha" gives
            // "/var/spool/sp/Alpha/in". The rename test relies on this.
            string f = "/var/spool/sp/" + name;
            return "<task><name>" + name + "</name><processfolder>" + f + "</processfolder><reserved>False</reserved>" +
                   "<inputs>" + Output("FAInput_Folder", "Watch Folder", "/tmp/in", f + "/in").Replace("<variables>", "<variables><variable><name>func_var_bool_recursive</name><value>False</value><type>BOOL</type></variable>")
                       .Replace("<filematch />", "<filematch><variable><name>func_var_file_extension</name><value>pdf</value><type>STRING</type><logic>EQUALS_CASE_INSENSITIVE</logic><grouplogic>OR</grouplogic></variable></filematch>") + "</inputs>" +
                   "<processes>" + Output("FAProcess_BatchFileSort", "Batch Sorter", "", f + "/sort") + "</processes>" +
                   "<outputs>" + Output("FAOutput_PrinterCombi", "Printer", "PDF", f + "/print").Replace("<variables>",
                       "<variables><variable><name>func_var_int_txt_margin_top_mm</name><value>0</value><type>INT</type></variable>") + Output("FAOutput_ConvertToPDF", "ToPDF", "/tmp/pdf", f + "/pdf") +
                   Output("FAOutput_FailedFolder", "Failed Files", "/tmp/fail", f + "/fail") + Output("FAOutput_Folder", "Archive", "/tmp/out", f + "/out") +
                   Output("FAOutput_DeleteFromPending", "Clean Up", "", f + "/clean") + "</outputs></task>";
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                // Dispose closes the listener, which makes GetContext throw and ends this thread.
                try { c = listener.GetContext(); } catch { return; }
                // The path is unescaped so names are recorded as typed, e.g. "My%20Task" becomes
                // "My Task".
                string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/');
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                int slash = path.IndexOf('/');
                string function = slash < 0 ? path : path.Substring(0, slash);
                // e.g. "http_func_config_set/Alpha/" gives function "http_func_config_set" and
                // args "Alpha".
                string args = slash < 0 ? "" : path.Substring(slash + 1).Trim('/');
                string reply;
                lock (Calls)
                {
                    // "//" is collapsed so an empty path segment does not change the key CallsTo
                    // and Bodies are searched by.
                    Calls.Add(path.Replace("//", "/"));
                    // Only the last body per path is kept. A call with no body stores nothing, so
                    // indexing Bodies by its path throws.
                    if (body.Length > 0) Bodies[path.Replace("//", "/")] = body;
                    // Busy replies answer the next calls in order, whatever the function, and each
                    // one is used once.
                    reply = Busy.Count > 0 ? Busy.Dequeue() : null;
                }
                if (reply == null)
                {
                    // An unknown function still gets a normal reply, so the page shows the message
                    // instead of failing on the HTTP status.
                    reply = Replies.ContainsKey(function) ? Replies[function](args) : "<return><message>Unknown function " + function + "</message></return>";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                c.Response.ContentType = "text/xml";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using Xunit;

namespace Pipeline.Tests
{
    /// <summary>
    /// Each job of the task pipeline tried from the running service: a task added over HTTP, files
    /// dropped in as a user would, the result read back. Classes run in parallel on one service.
    /// </summary>
    internal static class Files
    {
        /// <summary>A PDF holding a text, made by the project's own document conversion.</summary>
        public static string MakePdf(string sDir, string sName, string sText)
        {
            string sTxt = Path.Combine(sDir, sName + ".src.txt");
            File.WriteAllText(sTxt, sText);
            string sPdf = Path.Combine(sDir, sName + ".pdf");
            MireTra.Foreign.Word.FAConvertFunctions.toPDF(sTxt, sPdf);
            // Only the PDF is left. Callers move it into the watch folder themselves.
            File.Delete(sTxt);
            return sPdf;
        }

        /// <summary>Held files stay in the watch folder and reach no output.</summary>
        public static void AssertHeld(PipelineTask t, string sFile)
        {
            // The absence of an output can't be waited for, so this is a fixed wait. It has to be
            // longer than the service takes to pick up a file; otherwise the check passes before
            // the file has been seen at all.
            Thread.Sleep(8000);
            Assert.True(File.Exists(Path.Combine(t.In, sFile)));
            Assert.False(File.Exists(Path.Combine(t.Out, sFile)));
        }
    }

    public class InputTests
    {
        [Fact]
        public void WatchFolder_UnpacksZipAndMail_KeepsSubFolders()
        {
            using (PipelineTask t = new PipelineTask("input").Drop("Printer").Start())
            {
                string sZip = Path.Combine(t.Root, "pack.zip");
                using (Ionic.Zip.ZipFile z = new Ionic.Zip.ZipFile())
                {
                    z.AddEntry("z1.txt", "zipped one");
                    z.AddEntry("z2.txt", "zipped two");
                    z.Save(sZip);
                }
                // The archive is built outside the watch folder and then moved in, so the watch
                // folder only ever sees it complete. The same holds for each PDF moved in below.
                File.Move(sZip, Path.Combine(t.In, "pack.zip"));
                t.Put("sub/s.txt", "in a sub folder");
                t.Put("m.msg", "From: a@example.com\r\nTo: b@example.com\r\nSubject: mailed\r\nContent-Type: text/plain\r\n\r\nbody of the mail\r\n");

                // A zip's entries come out under a folder named after the archive.
                Assert.True(t.WaitOut("pack/z1.txt"));
                Assert.True(t.WaitOut("pack/z2.txt"));
                Assert.True(t.WaitOut("sub/s.txt"));
                Assert.True(t.WaitOut("m.msg"));
                // The mail's PDF appears after the copied .msg, so it is polled for before its
                // text is read.
                Assert.True(PipelineHost.WaitFor(() => PipelineHost.PdfText(t.Pdf("m.pdf")) != null));
                Assert.Contains("body of the mail", PipelineHost.PdfText(t.Pdf("m.pdf")));
                // The archive itself is taken out of the watch folder once unpacked.
                Assert.False(File.Exists(Path.Combine(t.In, "pack.zip")));
            }
        }

        [Fact]
        public void WatchFolder_TakesOnlyFilesItsMasksMatch()
        {
            using (PipelineTask t = new PipelineTask("mask").Drop("Printer").Drop("ToPDF"))
            {
                // The mask is set before Start, so the watch folder starts with it in place. It
                // takes only .txt files, in any letter case.
                PipelineHost.One(t.IPO("Watch Folder"), "filematch").Add(PipelineTask.Match("func_var_file_extension", "txt", "STRING", "EQUALS_CASE_INSENSITIVE", "OR"));
                t.Start();
                t.Put("skip.dat", "not for this task");
                t.Put("take.txt", "for this task");

                Assert.True(t.WaitOut("take.txt"));
                Assert.True(File.Exists(Path.Combine(t.In, "skip.dat")));
                Assert.False(File.Exists(Path.Combine(t.Out, "skip.dat")));
            }
        }

        /// <summary>
        /// A mail store the document stand-in can't read: the watch folder stops with the error,
        /// which the task status shows and clear_IPO_errors clears.
        /// </summary>
        [Fact]
        public void Pst_Unreadable_IsShownAsTheInputsError_AndCleared()
        {
            PipelineHost h = PipelineHost.Host;
            using (PipelineTask t = new PipelineTask("pst").Drop("Printer").Drop("ToPDF").Start())
            {
                t.Put("box.pst", "not a mail store");
                // Picks the Watch Folder input out of one task's element.
                Func<XElement, XElement> watch = r => PipelineHost.All(r, "input").First(e => (string)e.Attribute("name") == "Watch Folder");

                // The status is fetched again on every poll, because the error appears only after
                // the watch folder has tried the file.
                Assert.True(PipelineHost.WaitFor(() => PipelineHost.All(watch(PipelineHost.All(h.Get("http_func_tasks_status"), "task").First(e => (string)e.Attribute("taskName") == t.Name)), "error").Any()));
                Assert.Contains("box.pst", PipelineHost.One(watch(PipelineHost.All(h.Get("http_func_tasks_status"), "task").First(e => (string)e.Attribute("taskName") == t.Name)), "message").Value);

                // The clear request answers with the task's inputs, so its own reply shows the
                // error gone.
                Assert.Empty(PipelineHost.All(watch(h.Get("http_func_clear_IPO_errors/" + t.Name)), "error"));
            }
        }

        [Fact]
        public void ManualBatch_EntersTheTask_AndTheBatchOutFunctionsAnswerForIt()
        {
            PipelineHost h = PipelineHost.Host;
            using (PipelineTask t = new PipelineTask("batchin").Drop("Printer").Drop("ToPDF").Start())
            {
                XElement r = h.Post("http_func_in_manual_batch", "<batches><task name=\"" + t.Name + "\"><batch name=\"m1\" total=\"2\">"
                    + "<file name=\"one.txt\"><data>" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("one")) + "</data></file>"
                    + "<file name=\"two.txt\"><data>" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("two")) + "</data></file>"
                    + "</batch></task></batches>");
                // Lower-cased, so the case of the reply's text doesn't matter.
                Assert.Equal("files added", PipelineHost.One(r, "task").Value.ToLower());

                Assert.True(t.WaitOut("one.txt"));
                Assert.True(t.WaitOut("two.txt"));
                // Ready batches come only from a server batch output, which this task type doesn't take.
                Assert.Empty(PipelineHost.All(h.Get("http_func_available_batches/" + t.Name), "batch"));
                // Both answers are empty elements for a task without batch output.
                Assert.Empty(h.Get("http_func_out_manual_batch/" + t.Name + "/m1").Elements());
                Assert.Empty(h.Get("http_func_delete_manual_batch/" + t.Name + "/m1").Elements());
            }
        }

        /// <summary>
        /// Batches sent a file a request, as the tray sends them: the parts wait in the stopped task's
        /// server folder, and the started task takes each batch whole. The folder lists its files in
        /// no set order, so the last part is read before the others in all but 1 in 64 runs unless
        /// the parts are taken in their numbered order.
        /// </summary>
        [Fact]
        public void ManualBatch_SentInParts_ArrivesWhole()
        {
            PipelineHost h = PipelineHost.Host;
            using (PipelineTask t = new PipelineTask("parts").Drop("Printer").Drop("ToPDF"))
            {
                // The task is added but not started, so the parts collect in its server folder.
                // The start request below is what lets it read them.
                t.AddToService();
                // Each batch's parts are sent from number 4 down to 1: p1_4, p1_3, p1_2, p1_1,
                // then p2_4 and so on, twelve requests in all. The task has to put them back in
                // number order itself.
                string[] parts = (from b in new[] { "p1", "p2", "p3" } from i in new[] { 4, 3, 2, 1 } select b + "_" + i).ToArray();
                foreach (string part in parts)
                {
                    // The name splits at '_' into the batch name and the part number. total="4"
                    // must match the four numbers in the list above.
                    h.Post("http_func_in_manual_batch", "<batches><task name=\"" + t.Name + "\"><batch name=\"" + part.Split('_')[0] + "\" number=\"" + part.Split('_')[1] + "\" total=\"4\">"
                        + "<file name=\"" + part + ".txt\"><data>" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(part)) + "</data></file></batch></task></batches>");
                }
                h.Get("http_func_task_start/" + t.Name);

                // Each part gets 30 seconds. The part's name is the failure message, so a missing
                // part names itself.
                Assert.All(parts, part => Assert.True(t.WaitOut(part + ".txt", 30), part));
            }
        }
    }

    /// <summary>
    /// The printing tests run by themselves after the others: Mono's printer list
    /// (PrintingServicesUnix) is emptied and refilled on every InstalledPrinters call without a
    /// lock, so printing while other tasks make printer settings can fail their files.
    /// </summary>
    [CollectionDefinition("Printing", DisableParallelization = true)]
    public class PrintingCollection { }

    [Collection("Printing")]
    public class BatchTests
    {
        /// <summary>
        /// The sorter turns the batch round (by received order, descending); the files reach the
        /// outputs in that order, as the archive's log shows, and the printer prints the batch's
        /// summary sheet listing them.
        /// </summary>
        [Fact]
        public void BatchSorter_OrdersTheBatch_AndThePrinterPrintsItsSummarySheet()
        {
            // Taken before the task exists, so only print jobs from this test onward are searched.
            DateTime since = DateTime.Now;
            using (PipelineTask t = new PipelineTask("sort").Drop("ToPDF"))
            {
                // Ordering by received number, descending, turns alpha, bravo, charlie into
                // charlie, bravo, alpha.
                t.Var("Batch Sorter", "func_var_batch_order_by_variable", "func_var_int_file_order_received");
                t.Var("Batch Sorter", "func_var_batch_order_ascending", "false");
                t.Start();
                // The file names carry the task name, so the printed sheet and the log entries
                // can't be confused with those of tests running at the same time.
                string sFiles = string.Concat(new[] { "alpha", "bravo", "charlie" }.Select(n =>
                    "<file name=\"" + n + t.Name + ".txt\"><data>" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(n)) + "</data></file>"));
                PipelineHost.Host.Post("http_func_in_manual_batch", "<batches><task name=\"" + t.Name + "\"><batch name=\"s1\" total=\"3\">" + sFiles + "</batch></task></batches>");

                Assert.True(t.WaitOut("alpha" + t.Name + ".txt"));
                string[] copied = null;
                // copied is assigned inside the poll, so it keeps the entries from the poll that
                // saw all three.
                Assert.True(PipelineHost.WaitFor(() => (copied = PipelineHost.All(t.Log("Archive"), "IMPORTANT").Select(e => e.Value).ToArray()).Length == 3, 20));
                Assert.Contains("charlie", copied[0]);
                Assert.Contains("bravo", copied[1]);
                Assert.Contains("alpha", copied[2]);

                string sSheet = PipelineHost.PdfText(PipelineHost.PrintedJob(since, "alpha" + t.Name));
                Assert.True(sSheet.IndexOf("charlie" + t.Name) < sSheet.IndexOf("bravo" + t.Name) && sSheet.IndexOf("bravo" + t.Name) < sSheet.IndexOf("alpha" + t.Name), sSheet);

                XElement log = t.Log();
                Assert.Contains(PipelineHost.All(log, "IMPORTANT"), e => e.Value.Contains("charlie" + t.Name));
            }
        }
    }

    public class PrepperTests
    {
        /// <summary>
        /// Unlicensed, the started task has the prepper as its first output: a text file, and a file
        /// of a type it has no converter for, go on watermarked in place; an HTML page is converted
        /// to a watermarked PDF.
        /// </summary>
        [Fact]
        public void Unlicensed_PrepperIsFirst_AndWatermarksEachFile()
        {
            using (PipelineTask t = new PipelineTask("prep").Drop("Printer").Start())
            {
                // The rest of the test only holds while prepper() reports true.
                Assert.True(FATaskHandler.prepper());
                // The prepper becomes the first output some time after start, so the status is
                // polled for up to 30 seconds.
                Assert.True(PipelineHost.WaitFor(() => (string)PipelineHost.One(PipelineHost.All(PipelineHost.Host.Get("http_func_tasks_status"), "task")
                    .First(e => (string)e.Attribute("taskName") == t.Name), "output").Attribute("Name") == "File Prepper", 30));

                t.Put("note.txt", "plain note");
                t.Put("trace.log", "a type outside the printable ones");
                t.Put("page.html", "<html><body><p>web page</p></body></html>");

                Assert.True(t.WaitOut("note.txt"));
                Assert.StartsWith("UNLICENSED COPY", File.ReadAllText(Path.Combine(t.Out, "note.txt")));
                Assert.True(t.WaitOut("trace.log"));
                Assert.StartsWith("UNLICENSED COPY", File.ReadAllText(Path.Combine(t.Out, "trace.log")));
                Assert.True(PipelineHost.WaitFor(() => PipelineHost.PdfText(t.Pdf("page.pdf")) != null));
                string sPage = PipelineHost.PdfText(t.Pdf("page.pdf"));
                Assert.Contains("UNLICENSED", sPage);
                // Spaces are ignored, so "web page" matches however the extracted text spaces the
                // words.
                Assert.Contains("webpage", sPage.Replace(" ", ""));
            }
        }
    }

    [Collection("Printing")]
    public class PrinterTests
    {
        /// <summary>Copies, orientation and paper size reach the PDF queue's job.</summary>
        [Fact]
        public void Printer_PrintsToTheQueue_WithItsSettings()
        {
            // Taken before the task exists, so only print jobs from this test onward are searched.
            DateTime since = DateTime.Now;
            using (PipelineTask t = new PipelineTask("print").Drop("ToPDF"))
            {
                // Two copies, landscape and A5 give two pages of 210 × 148 mm. At 72 pt per 25.4
                // mm that is 595.3 × 419.5 pt, hence the ranges below.
                t.Var("Printer", "func_var_int_print_copies", "2");
                t.Var("Printer", "func_var_enum_orientation", "FORCE_LANDSCAPE");
                t.Var("Printer", "func_var_string_print_paper_size", "A5");
                t.Start();
                File.Move(Files.MakePdf(t.Root, "job", "PrintedWithSettings" + t.Name), Path.Combine(t.In, "job.pdf"));

                string sJob = PipelineHost.PrintedJob(since, "PrintedWithSettings" + t.Name);
                Assert.NotNull(sJob);
                using (var d = UglyToad.PdfPig.PdfDocument.Open(sJob))
                {
                    Assert.Equal(2, d.NumberOfPages);
                    var p = d.GetPage(1);
                    Assert.InRange(p.Width, 590, 600);
                    Assert.InRange(p.Height, 415, 425);
                }
            }
        }

        /// <summary>
        /// The text margins are millimetres: the default 25 mm is 98 hundredths of an inch, which
        /// Mono's print path draws as 98 pt (71 pt where the units are scaled).
        /// </summary>
        [Fact]
        public void Printer_ReadsTextMarginsAsMillimetres()
        {
            DateTime since = DateTime.Now;
            using (PipelineTask t = new PipelineTask("margin").Drop("ToPDF").Start())
            {
                t.Put("margin.txt", "MarginText" + t.Name);

                string sJob = PipelineHost.PrintedJob(since, "MarginText" + t.Name);
                Assert.NotNull(sJob);
                using (var d = UglyToad.PdfPig.PdfDocument.Open(sJob))
                {
                    // The leftmost letter must start at 71 pt or 98 pt from the edge. A margin
                    // read as hundredths of an inch instead of millimetres falls outside 70–100.
                    Assert.InRange(d.GetPage(1).Letters.Min(l => l.StartBaseLine.X), 70, 100);
                }
            }
        }

        [Fact]
        public void Printer_PrintsToFile()
        {
            using (PipelineTask t = new PipelineTask("tofile").Drop("ToPDF"))
            {
                string sDir = Path.Combine(t.Root, "ptf");
                t.Var("Printer", "func_var_bool_print_to_file", "true");
                t.Var("Printer", "func_var_string_print_to_file_path", sDir);
                t.Start();
                t.Put("letter.txt", "to a file");

                // The file can exist before anything is written to it, so a length above zero is
                // waited for too.
                Assert.True(PipelineHost.WaitFor(() => File.Exists(Path.Combine(sDir, "letter.ps")) && new FileInfo(Path.Combine(sDir, "letter.ps")).Length > 0));
                // A PostScript file begins with "%!PS". The .txt input comes out as letter.ps.
                Assert.StartsWith("%!PS", File.ReadAllText(Path.Combine(sDir, "letter.ps")));
            }
        }

        [Fact]
        public void Printer_PrintsAPdfThroughTheSeparateLauncher()
        {
            DateTime since = DateTime.Now;
            using (PipelineTask t = new PipelineTask("launcher").Drop("ToPDF"))
            {
                t.Var("Printer", "output_print_pdf_separate_proc", "true");
                t.Start();
                File.Move(Files.MakePdf(t.Root, "sep", "PrintedByLauncher" + t.Name), Path.Combine(t.In, "sep.pdf"));

                Assert.NotNull(PipelineHost.PrintedJob(since, "PrintedByLauncher" + t.Name));
                Assert.True(t.WaitOut("sep.pdf"));
            }
        }
    }

    public class ConvertTests
    {
        [Fact]
        public void ToPdf_EncryptsWithItsPassword()
        {
            using (PipelineTask t = new PipelineTask("encrypt").Drop("Printer"))
            {
                t.Var("ToPDF", "pdf_var_bool_encrypt", "True");
                t.Var("ToPDF", "pdf_var_string_user_password", "upw");
                t.Var("ToPDF", "pdf_var_string_owner_password", "opw");
                t.Var("ToPDF", "pdf_var_bool_compress_text", "True");
                t.Start();
                t.Put("secret.txt", "LockedText");

                Assert.True(PipelineHost.WaitFor(() => PipelineHost.PdfText(t.Pdf("secret.pdf"), "upw") != null));
                Assert.Contains("LockedText", PipelineHost.PdfText(t.Pdf("secret.pdf"), "upw"));
                // Without the user password the PDF can't be read, so PdfText gives null.
                Assert.Null(PipelineHost.PdfText(t.Pdf("secret.pdf")));
            }
        }

        [Fact]
        public void ToPdf_TurnsAPdfIntoTiff()
        {
            using (PipelineTask t = new PipelineTask("tiff").Drop("Printer"))
            {
                t.Var("ToPDF", "pdf_var_bool_output_to_tiff", "True");
                t.Start();
                File.Move(Files.MakePdf(t.Root, "scan", "to tiff"), Path.Combine(t.In, "scan.pdf"));

                Assert.True(t.WaitOut("scan.pdf"));
                byte[] b = File.ReadAllBytes(t.Pdf("scan.pdf"));
                // A little-endian TIFF file begins with "II" followed by 42 as a 16-bit number.
                Assert.Equal(new byte[] { (byte)'I', (byte)'I', 42, 0 }, b.Take(4).ToArray());
            }
        }
    }

    public class FolderTests
    {
        /// <summary>The archive copy is made and the clean up removes the pending copy.</summary>
        [Fact]
        public void Folder_CopiesTheFile_AndCleanUpEmptiesPending()
        {
            using (PipelineTask t = new PipelineTask("folder").Drop("Printer").Drop("ToPDF").Start())
            {
                t.Put("kept.txt", "archived");

                Assert.True(t.WaitOut("kept.txt"));
                string sPending = Path.Combine(MireTra.Native.Tasks.FATask.getProcessingFolder(), t.Name, "temp");
                // The pending folder passes whether it is gone or left empty.
                Assert.True(PipelineHost.WaitFor(() => !Directory.Exists(sPending) || Directory.GetFiles(sPending).Length == 0, 20));
                Assert.False(File.Exists(Path.Combine(t.In, "kept.txt")));
            }
        }

        [Fact]
        public void BrokenPdf_LandsInTheFailedFolder_WithItsError()
        {
            using (PipelineTask t = new PipelineTask("failed").Drop("Printer").Drop("ToPDF").Start())
            {
                t.Put("broken.pdf", "%PDF-1.4 not really");

                // The report is named after the failed file with "_bad.txt" appended, and is
                // written to the task's fail folder.
                string sReport = Path.Combine(t.Root, "fail", "broken.pdf_bad.txt");
                Assert.True(PipelineHost.WaitFor(() => File.Exists(sReport)));
                string s = File.ReadAllText(sReport);
                Assert.Contains("BAD FILE", s);
                Assert.Contains("ERROR:", s);
            }
        }

        [Fact]
        public void Email_SendsTheFile_ToTheSmtpServer()
        {
            const string sMaildir = "/var/mail/silentprint/new";
            using (PipelineTask t = new PipelineTask("mail").Drop("Printer").Drop("ToPDF").Add("FAOutput_Email"))
            {
                string sSubject = "Pipeline mail " + t.Name;
                t.Var("FAOutput_Email", "func_var_string_smtp_host", "127.0.0.1");
                t.Var("FAOutput_Email", "func_var_int_smtp_port", "2525");
                t.Var("FAOutput_Email", "func_var_bool_smtp_ssl", "False");
                t.Var("FAOutput_Email", "func_var_string_smtp_anon", "True");
                t.Var("FAOutput_Email", "func_var_string_email_to", "pipeline@example.com");
                t.Var("FAOutput_Email", "func_var_string_email_cc", "");
                t.Var("FAOutput_Email", "func_var_string_email_bcc", "hidden@example.com");
                t.Var("FAOutput_Email", "func_var_string_email_subject", sSubject);
                t.Var("FAOutput_Email", "func_var_bool_email_use_file_as_attachment", "True");
                t.Start();
                t.Put("mailed.txt", "sent by mail");

                string sMail = null;
                // Other mail may be in the folder, so only the message whose subject carries this
                // task's name is taken.
                Assert.True(PipelineHost.WaitFor(() => Directory.Exists(sMaildir) && (sMail = Directory.GetFiles(sMaildir).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(sSubject))) != null));
                Assert.Contains("To: pipeline@example.com", sMail);
                // A Bcc address is not in the message headers, so it is looked for on the envelope
                // recipient line.
                Assert.Matches(@"X-RcptTo: .*hidden@example\.com", sMail);
                Assert.Contains("attachment; filename=", sMail);
            }
        }
    }

    public class TriggerTests
    {
        [Theory]
        [InlineData("func_var_file_limit", "2", "INT", "GREATER_THAN_OR_EQUAL", "second.txt")]
        [InlineData("func_var_file_name", "release", "STRING", "CONTAINS", "release.txt")]
        public void Trigger_HoldsFilesUntilItFires(string sVar, string sValue, string sType, string sLogic, string sSecond)
        {
            // Substring(13) keeps the name from its trailing "_" on, so "func_var_file_limit"
            // gives "trig__limit". This keeps the two cases' task names apart.
            using (PipelineTask t = new PipelineTask("trig_" + sVar.Substring(13)).Drop("Printer").Drop("ToPDF"))
            {
                // The trigger goes on the watch folder, so files wait there until it fires. With a
                // file limit of 2, the second file fires it; with the name rule, a name containing
                // "release" fires it.
                t.Replace("Watch Folder", new XElement("triggers", new XElement("trigger", PipelineTask.Match(sVar, sValue, sType, sLogic))));
                t.Start();
                t.Put("first.txt", "held");
                Files.AssertHeld(t, "first.txt");

                t.Put(sSecond, "fires");
                // Once the trigger fires, the held first file is released too, not only the file
                // that fired it.
                Assert.True(t.WaitOut("first.txt"));
                Assert.True(t.WaitOut(sSecond));
            }
        }

    }

    public class RoutingTests
    {
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void DayOfWeekTrigger_FiresOnItsDayOnly(int iDaysAhead, bool bFires)
        {
            using (PipelineTask t = new PipelineTask("day" + iDaysAhead).Drop("Printer").Drop("ToPDF"))
            {
                // This is the lower-case day name, such as "monday". One day ahead never equals
                // today's name, so that case must hold the file.
                string sDay = DateTime.Now.AddDays(iDaysAhead).DayOfWeek.ToString().ToLower();
                t.Replace("Watch Folder", new XElement("triggers", new XElement("trigger", PipelineTask.Match("func_var_day_of_week", sDay, "DAYOFWEEK", "EQUALS"))));
                t.Start();
                t.Put("dated.txt", "on a day");

                if (bFires)
                {
                    Assert.True(t.WaitOut("dated.txt"));
                }
                else
                {
                    Files.AssertHeld(t, "dated.txt");
                }
            }
        }

        /// <summary>A variable matcher on the archive routes only PDFs there.</summary>
        [Fact]
        public void FileMatcher_RoutesByVariable()
        {
            using (PipelineTask t = new PipelineTask("route").Drop("Printer"))
            {
                // With this matcher only PDFs reach the archive. The text file is still converted
                // by ToPDF, but its .txt never reaches the output folder.
                PipelineHost.One(t.IPO("Archive"), "filematch").Add(PipelineTask.Match("func_var_file_extension", "pdf", "STRING", "EQUALS_CASE_INSENSITIVE", "OR"));
                t.Start();
                t.Put("text.txt", "not archived");
                File.Move(Files.MakePdf(t.Root, "doc", "archived"), Path.Combine(t.In, "doc.pdf"));

                Assert.True(t.WaitOut("doc.pdf"));
                Assert.True(PipelineHost.WaitFor(() => File.Exists(t.Pdf("text.pdf"))));
                Assert.False(File.Exists(Path.Combine(t.Out, "text.txt")));
            }
        }

        [Fact]
        public void ExampleFileVars_ListsAFilesVariables()
        {
            XElement r = PipelineHost.Host.Get("http_func_get_example_file_vars");
            // Only the first file element's variable names are read.
            string[] names = PipelineHost.All(PipelineHost.One(r, "file"), "name").Select(e => e.Value).ToArray();

            Assert.Contains("func_var_file_name", names);
            Assert.Contains("func_var_file_extension", names);
        }
    }

    public class RefusalTests
    {
        /// <summary>
        /// An IPO type the Business type doesn't take is added, but the task is refused at start
        /// with the licence type mismatch naming it.
        /// </summary>
        [Fact]
        public void TaskWithAnArchiveOutput_IsRefusedAtStart()
        {
            PipelineHost h = PipelineHost.Host;
            using (PipelineTask t = new PipelineTask("refused").Drop("Printer").Add("FAOutput_Archive"))
            {
                // The task is added but not started, so the refusal comes from the start request
                // itself.
                t.AddToService();
                XElement r = h.Get("http_func_task_start/" + t.Name);

                Assert.Contains("The task " + t.Name + " is not compatible with the licence", PipelineHost.One(r, "message").Value);
                // NotEqual, so a missing running value passes as well as "False".
                Assert.NotEqual("True", (string)PipelineHost.One(h.Get("http_func_tasks_get/" + t.Name), "running"));
            }
        }
    }
}

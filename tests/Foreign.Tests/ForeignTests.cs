using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MireTra.Agnostic;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Printing;
using MireTra.Foreign;
using UglyToad.PdfPig;
using Xunit;

namespace Foreign.Tests
{
    public class ForeignTests
    {
        // cups-pdf writes each job of the PDF queue to ~/PDF, named after the job.
        static readonly string sPdfOut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        static string tempFile(string sExt, string sContent = null)
        {
            string s = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + sExt);
            if (sContent != null) File.WriteAllText(s, sContent);
            return s;
        }

        static string[] pageTexts(string sPdf)
        {
            using (PdfDocument doc = PdfDocument.Open(sPdf))
            {
                // Words are joined with single spaces, so line breaks in the source read as spaces
                // here.
                return doc.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToArray();
            }
        }

        /// <summary>A PDF of the given number of pages, made through the text converter (a form feed breaks a page).</summary>
        static string pdfOfPages(int iPages, string sToken = "page")
        {
            // For example, three pages give "page 1\fpage 2\fpage 3".
            string sText = tempFile(".txt", string.Join("\f", Enumerable.Range(1, iPages).Select(i => sToken + " " + i)));
            return MireTra.Foreign.Word.FAConvertFunctions.toPDF(sText, "");
        }

        static FAPrinterSettings pdfQueue(string sJob)
        {
            FAPrinterSettings ps = new FAPrinterSettings();
            ps.PrinterName = "PDF";
            ps.document_spooler_name = sJob;
            return ps;
        }

        /// <summary>
        /// Waits for a PDF in ~/PDF (cups-pdf's output; it names files after the job title, which
        /// Mono does not pass on) whose text holds sToken, spaces aside (the printed glyph spacing
        /// can split a word); null when none came.
        /// </summary>
        static string waitForPrinted(string sToken, int iSeconds)
        {
            // Two polls a second: 60 seconds gives 120 polls of 500 ms.
            for (int i = 0; i < iSeconds * 2; i++)
            {
                if (Directory.Exists(sPdfOut))
                {
                    foreach (string sFile in Directory.GetFiles(sPdfOut, "*.pdf"))
                    {
                        try
                        {
                            if (string.Concat(pageTexts(sFile)).Replace(" ", "").Contains(sToken)) return sFile;
                        }
                        catch (Exception) { } // still being written
                    }
                }
                Thread.Sleep(500);
            }
            return null;
        }

        [Fact]
        public void TextFileBecomesPdfWithItsText()
        {
            string sTxt = tempFile(".txt", "First line of the note\r\nSecond line mentions invoice 4711");
            string sPdf = MireTra.Foreign.Word.FAConvertFunctions.toPDF(sTxt, tempFile(".pdf"));
            string sAll = string.Join(" ", pageTexts(sPdf));
            Assert.Contains("First line of the note", sAll);
            Assert.Contains("invoice 4711", sAll);
        }

        [Fact]
        public void HtmlFileBecomesPdfWithItsTextAndNoMarkup()
        {
            string sHtml = tempFile(".html", "<html><head><style>p{color:red}</style></head><body><h1>Quarterly report</h1><p>Sales rose by 12 &amp; costs fell</p></body></html>");
            string sPdf = MireTra.Foreign.HTML.FAConvertFunctions.toPDF(sHtml, tempFile(".pdf"), null);
            string sAll = string.Join(" ", pageTexts(sPdf));
            Assert.Contains("Quarterly report", sAll);
            // The entity &amp; must come out as a plain "&".
            Assert.Contains("Sales rose by 12 & costs fell", sAll);
            // Text inside the style element must not reach the PDF.
            Assert.DoesNotContain("color", sAll);
            Assert.DoesNotContain("<p>", sAll);
        }

        [Fact]
        public void BadFileDataStreamBecomesPdf()
        {
            using (Stream s = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("Error=file locked\r\nID=77")))
            {
                string sPdf = MireTra.Foreign.Word.FAConvertFunctions.toPDF(s, tempFile(".pdf"));
                // The CRLF splits the text into two paragraphs, which the word join brings back as
                // "Error=file locked ID=77".
                Assert.Contains("Error=file locked ID=77", string.Join(" ", pageTexts(sPdf)));
            }
        }

        [Fact]
        public void ThreePagePdfCountsThree()
        {
            Assert.Equal(3, MireTra.Foreign.PDF.FAReadFunctions.getPageCount(pdfOfPages(3)));
        }

        [Fact]
        public void WatermarkOnEveryPageOfPdf()
        {
            string sPdf = pdfOfPages(3);
            MireTra.Foreign.Internal.wmPDF(sPdf);
            string[] pages = pageTexts(sPdf);
            Assert.Equal(3, pages.Length);
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains(MireTra.Foreign.Internal.sWatermark, pages[i]);
                Assert.Contains("page " + (i + 1), pages[i]);
            }
        }

        [Fact]
        public void WatermarkLineLeadsTextFileAndKeepsItsBytes()
        {
            string sTxt = tempFile(".txt");
            // A UTF-8 byte order mark followed by bytes that are not valid UTF-8 (0xFF). The
            // watermark line has to go after the mark, and every later byte has to stay as it is,
            // which decoding and re-encoding the text would not preserve.
            byte[] bOriginal = new byte[] { 0xEF, 0xBB, 0xBF, (byte)'a', (byte)'\n', 0x00, 0xFF };
            File.WriteAllBytes(sTxt, bOriginal);
            MireTra.Foreign.Internal.wmText(sTxt);
            byte[] bNow = File.ReadAllBytes(sTxt);
            string sLine = MireTra.Foreign.Internal.sWatermark + "\r\n";
            Assert.Equal(bOriginal.Take(3).Concat(System.Text.Encoding.UTF8.GetBytes(sLine)).Concat(bOriginal.Skip(3)), bNow);
        }

        [Fact]
        public void PdfPrintedToPdfQueueLandsInHomePdf()
        {
            // A fresh token per run keeps PDFs left in ~/PDF by earlier runs from matching.
            string sToken = "printtest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MireTra.Foreign.PDF.FAPrintFunctions.print(pdfOfPages(2, sToken), pdfQueue(sToken));
            // With spaces removed, the last page's "token 2" reads as token + "2", so this waits
            // for the second page.
            Assert.NotNull(waitForPrinted(sToken + "2", 60));
        }

        /// <summary>
        /// The service's separate print process: settings serialised beside the file as
        /// FAOutput_PrinterCombi does, the launcher started with the two quoted paths.
        /// </summary>
        [Theory]
        [InlineData(2, true)]
        [InlineData(3, false)]
        [InlineData(1, false)]
        public void LauncherPrintsOnlyWithTwoArguments(int iArgs, bool bPrints)
        {
            string sToken = "launchertest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string sPdf = pdfOfPages(1, sToken);
            FAPrinterSettings ps = pdfQueue(sToken);
            if (ps.PrintFileName == "" || ps.PrintFileName == null) ps.PrintFileName = "empty";
            string sSettings = sPdf + ".fps";
            FAFileFunctions.serialiseObjectOfTypeToPath(ps, ps.GetType(), sSettings);

            string sLauncher = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Foreign.Launcher.exe");
            // Take(iArgs) passes the first one, two or three of these quoted paths; only exactly
            // two should print.
            string[] args = new[] { "\"" + sPdf + "\"", "\"" + sSettings + "\"", "\"" + sPdf + "\"" }.Take(iArgs).ToArray();
            // The launcher exits with 0 even when it does not print, so only the output in ~/PDF
            // tells the cases apart.
            Assert.Equal(0, FAProcessFunctions.launchExecutableWithArgs(sLauncher, false, args));

            // The cases that must not print wait 8 seconds instead of 60 to keep the test short.
            Assert.Equal(bPrints, waitForPrinted(sToken, bPrints ? 60 : 8) != null);
        }

        [Fact]
        public void MailAttachmentNotNamedInBodyIsExtracted()
        {
            string sMsg = tempFile(".msg", "From: a@example.com\r\nTo: b@example.com\r\nSubject: s\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/html\r\n\r\n<p>see attached</p>\r\n--b1\r\nContent-Type: text/plain; name=\"note.txt\"\r\nContent-Disposition: attachment; filename=\"note.txt\"\r\n\r\nattached text\r\n--b1--\r\n");
            MireTra.Foreign.Email.FAReadFunctions.extractMail(sMsg, true);
            // The attachment is written beside the message as the message's name plus "_01" and
            // the attachment's extension.
            string sOut = Path.Combine(Path.GetDirectoryName(sMsg), Path.GetFileNameWithoutExtension(sMsg) + "_01.txt");
            Assert.Equal("attached text", File.ReadAllText(sOut).Trim());
        }

        [Fact]
        public void ImageAndPdfEngineHtmlGetThePaperSizeInPoints()
        {
            FAPrinterSettings ps = pdfQueue("paper");
            ps.html_convert_pdf_engine = true;
            // PaperSize.Width is in hundredths of an inch, so 0.72 turns it into points: Letter's
            // 850 gives 612.
            double dWidth = ps.DefaultPageSettings.PaperSize.Width * 0.72;
            string sPng = tempFile(".png");
            using (var bmp = new System.Drawing.Bitmap(200, 100)) bmp.Save(sPng, System.Drawing.Imaging.ImageFormat.Png);
            string sImagePdf = MireTra.Foreign.Word.FAConvertFunctions.smallImageToPDF(sPng, true, tempFile(".pdf"), ps);
            string sHtmlPdf = MireTra.Foreign.HTML.FAConvertFunctions.toPDF(tempFile(".html", "<html><body><p>paper</p></body></html>"), tempFile(".pdf"), ps);
            foreach (string sPdf in new[] { sImagePdf, sHtmlPdf })
                using (PdfDocument d = PdfDocument.Open(sPdf))
                    Assert.InRange(d.GetPage(1).Width, dWidth - 1, dWidth + 1);
        }
    }
}

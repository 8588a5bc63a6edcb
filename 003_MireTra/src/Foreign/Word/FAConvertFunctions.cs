/*
 * Converts documents with Aspose.Words: Word files, text and MHTML streams, HTML files and images
 * to PDF, HTML to DOC, and adds a text watermark in place. Each public method calls
 * FAAsposeLicence.setLicence first. When printer settings are given, paper name, orientation and
 * margins go to the document's sections, and a paper name that cannot become an
 * Aspose.Words.PaperSize is skipped silently. Default output names come from the source through
 * Util.getUniqueName, and the path written is returned.
 */
using MireTra.Agnostic.Printing;
using System.IO;
using System.Text;

namespace MireTra.Foreign.Word
{
    public static class FAConvertFunctions
    {
        /// <summary>
        /// True goes to the LoadOptions overload, which names the output from sPath with an empty
        /// suffix; false goes to the output-path overload with "", which adds ".pdf".
        /// </summary>
        public static string toPDF(string sPath, bool bUseSamePathName = true)
        {
            FAAsposeLicence.setLicence();

            if (bUseSamePathName)
            {
                return FAConvertFunctions.toPDF(sPath, new Aspose.Words.LoadOptions());
            }
            else
            {
                return FAConvertFunctions.toPDF(sPath, "");
            }
        }

        /// <summary>
        /// Decodes the stream as ASCII plain text, so bytes above 127 become '?' in the PDF; the
        /// name is sOutPath through Util.getUniqueName.
        /// </summary>
        public static string toPDF(Stream s, string sOutPath)
        {
            FAAsposeLicence.setLicence();

            var sNewPath = Util.getUniqueName(sOutPath, "");

            Aspose.Words.LoadOptions loadOptions = new Aspose.Words.LoadOptions();
            loadOptions.LoadFormat = Aspose.Words.LoadFormat.Text;
            loadOptions.Encoding = UTF8Encoding.ASCII;
            Aspose.Words.Document doc = new Aspose.Words.Document(s, loadOptions);
            doc.Unprotect();
            Aspose.Words.Saving.PdfSaveOptions options = new Aspose.Words.Saving.PdfSaveOptions();

            doc.Save(sNewPath, options);

            return sNewPath;
        }

        public static string toPDF(string sPath, Aspose.Words.LoadOptions lO)
        {
            FAAsposeLicence.setLicence();

            string pdf = Util.getUniqueName(sPath, "");

            Aspose.Words.Document doc = new Aspose.Words.Document(sPath, lO);
            doc.Unprotect();

            doc.Save(pdf, new Aspose.Words.Saving.PdfSaveOptions());
            return pdf;
        }

        /// <summary>
        /// A non-empty sOutPath is written exactly as given, with no uniqueness step; null options
        /// mean default PdfSaveOptions.
        /// </summary>
        public static string toPDF(string sPath, string sOutPath, Aspose.Words.Saving.PdfSaveOptions options = null)
        {
            FAAsposeLicence.setLicence();

            if (sOutPath == "")
            {
                sOutPath = Util.getUniqueName(sPath, ".pdf");
            }

            var sNewPath = sOutPath;

            Aspose.Words.Document doc = new Aspose.Words.Document(sPath);
            doc.Unprotect();
            options = options ?? new Aspose.Words.Saving.PdfSaveOptions();

            doc.Save(sNewPath, options);

            return sNewPath;
        }

        /// <summary>
        /// Appends ".pdf" unless sPath already ends with it, a case-sensitive test: "mail" becomes
        /// "mail.pdf", "mail.PDF" becomes "mail.PDF.pdf", before the uniqueness step.
        /// </summary>
        public static string mhtmlToPDF(MemoryStream ms, string sPath)
        {
            FAAsposeLicence.setLicence();

            Aspose.Words.LoadOptions lO = new Aspose.Words.LoadOptions();

            var NewPath = sPath;
            NewPath = Util.getUniqueName(sPath + (sPath.EndsWith(".pdf") ? "" : ".pdf"), "");

            lO.LoadFormat = Aspose.Words.LoadFormat.Mhtml;
            Aspose.Words.Document doc = new Aspose.Words.Document(ms, lO);
            doc.Unprotect();
            doc.Save(NewPath, new Aspose.Words.Saving.PdfSaveOptions());
            return NewPath;
        }

        public static string htmlToDoc(string sPath, System.Drawing.Printing.PrinterSettings ps, string sNewPath = "")
        {
            FAAsposeLicence.setLicence();

            if (sNewPath == "")
            {
                sNewPath = Util.getUniqueName(sPath, ".doc");
            }

            Aspose.Words.Document doc = new Aspose.Words.Document(sPath);

            if (!FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                bool bPaperSize = false;
                Aspose.Words.PaperSize ppz = Aspose.Words.PaperSize.A4;
                // If anything in this lookup throws, bPaperSize stays false and sections keep
                // their own paper size; the A4 initial value is never applied.
                try
                {
                    string sPaperSize = ps.DefaultPageSettings.PaperSize.PaperName;
                    ppz = (Aspose.Words.PaperSize)Util.stringValueToEnum(sPaperSize, typeof(Aspose.Words.PaperSize));
                    bPaperSize = true;
                }
                catch { }

                // 0 lets each section's shape decide, 1 forces portrait, 2 landscape;
                // print_orient_auto selects 0, otherwise the printer's Landscape flag picks 1 or
                // 2.
                int orientDefault = 0;
                if(ps is FAPrinterSettings && (ps as FAPrinterSettings).print_orient_auto)
                {
                    orientDefault = 0;
                }
                else
                {
                    orientDefault = ps.DefaultPageSettings.Landscape ? 2 : 1;
                }

                for (int i = 0; i < doc.Sections.Count; i++)
                {
                    if (orientDefault == 0)
                    {
                        // A section 842 points wide and 595 high becomes landscape; equal sides
                        // give portrait.
                        doc.Sections[i].PageSetup.Orientation = (doc.Sections[i].PageSetup.PageWidth > doc.Sections[i].PageSetup.PageHeight) ? Aspose.Words.Orientation.Landscape : Aspose.Words.Orientation.Portrait;
                    }
                    else
                    {
                        doc.Sections[i].PageSetup.Orientation = (orientDefault == 2) ? Aspose.Words.Orientation.Landscape : Aspose.Words.Orientation.Portrait;
                    }

                    if (bPaperSize)
                    {
                        doc.Sections[i].PageSetup.PaperSize = ppz;
                    }

                    // The margins come from PageSettings.Margins, which System.Drawing expresses
                    // in hundredths of an inch, and are converted to points.
                    doc.Sections[i].PageSetup.BottomMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Bottom / 100.0);
                    // Dividing by 100.0 keeps fractions: a margin of 50 is 0.5 inch, 36 points.
                    doc.Sections[i].PageSetup.TopMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Top / 100.0);
                    doc.Sections[i].PageSetup.LeftMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Left / 100.0);
                    doc.Sections[i].PageSetup.RightMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Right / 100.0);

                    // The first text column is widened to the full page width, not the width
                    // between margins.
                    if (doc.Sections[i].PageSetup.TextColumns.Count > 0)
                    {
                        doc.Sections[i].PageSetup.TextColumns[0].Width = doc.Sections[i].PageSetup.PageWidth;
                    }
                }
            }

            doc.Save(sNewPath);

            return sNewPath;
        }

        /// <summary>
        /// Builds a new document and inserts the file's text as HTML, instead of loading sPath.
        /// Paper and orientation go on the builder's page setup before InsertHtml; margins are left
        /// alone and Landscape is used as is, with no automatic orientation.
        /// </summary>
        public static string importHtmlToDoc(string sPath, System.Drawing.Printing.PrinterSettings ps, string sNewPath = "")
        {
            FAAsposeLicence.setLicence();

            if (sNewPath == "")
            {
                sNewPath = Util.getUniqueName(sPath, ".doc");
            }

            Aspose.Words.Document doc = new Aspose.Words.Document();
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);

            string sIn = Util.getTextContent(sPath, -1);

            if (!FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                try
                {
                    string sPaperSize = ps.DefaultPageSettings.PaperSize.PaperName;
                    builder.PageSetup.PaperSize = (Aspose.Words.PaperSize)Util.stringValueToEnum(sPaperSize, typeof(Aspose.Words.PaperSize));
                }
                catch { }

                builder.PageSetup.Orientation = ps.DefaultPageSettings.Landscape ? Aspose.Words.Orientation.Landscape : Aspose.Words.Orientation.Portrait;
            }

            builder.InsertHtml(sIn);

            doc.Save(sNewPath);

            return sNewPath;
        }

        /// <summary>
        /// sPath only names the default output, with ".pdf", when sNewPath is empty.
        /// </summary>
        public static string msgStreamToPDF(string sPath, MemoryStream ms, string sNewPath = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();

            if (sNewPath == "")
            {
                sNewPath = Util.getUniqueName(sPath, ".pdf");
            }

            Aspose.Words.LoadOptions lO = new Aspose.Words.LoadOptions();
            lO.LoadFormat = Aspose.Words.LoadFormat.Mhtml;

            Aspose.Words.Document doc = new Aspose.Words.Document(ms, lO);

            if (!FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                bool bPaperSize = false;
                Aspose.Words.PaperSize ppz = Aspose.Words.PaperSize.A4;
                try
                {
                    string sPaperSize = ps.DefaultPageSettings.PaperSize.PaperName;
                    ppz = (Aspose.Words.PaperSize)Util.stringValueToEnum(sPaperSize, typeof(Aspose.Words.PaperSize));
                    bPaperSize = true;
                }
                catch { }

                // True for a plain PrinterSettings and equal to print_orient_auto for an
                // FAPrinterSettings, so only an FAPrinterSettings with that option off uses the
                // Landscape flag.
                bool bIsLand = true;
                if (ps is FAPrinterSettings)
                {
                    bIsLand = (ps as FAPrinterSettings).print_orient_auto;
                }

                for (int i = 0; i < doc.Sections.Count; i++)
                {
                    if (bIsLand)
                    {
                        // Taller than wide gives portrait, wider or square landscape: the opposite
                        // tie rule from htmlToDoc.
                        if (doc.Sections[i].PageSetup.PageHeight > doc.Sections[i].PageSetup.PageWidth)
                        {
                            doc.Sections[i].PageSetup.Orientation = Aspose.Words.Orientation.Portrait;
                        }
                        else
                        {
                            doc.Sections[i].PageSetup.Orientation = Aspose.Words.Orientation.Landscape;
                        }
                    }
                    else
                    {
                        doc.Sections[i].PageSetup.Orientation = ps.DefaultPageSettings.Landscape ? Aspose.Words.Orientation.Landscape : Aspose.Words.Orientation.Portrait;
                    }

                    if (bPaperSize)
                    {
                        doc.Sections[i].PageSetup.PaperSize = ppz;
                    }

                    // Margins are applied even when the paper lookup failed.
                    doc.Sections[i].PageSetup.BottomMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Bottom / 100.0);
                    doc.Sections[i].PageSetup.TopMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Top / 100.0);
                    doc.Sections[i].PageSetup.LeftMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Left / 100.0);
                    doc.Sections[i].PageSetup.RightMargin = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.Margins.Right / 100.0);
                }
            }

            Aspose.Words.Saving.PdfSaveOptions options = new Aspose.Words.Saving.PdfSaveOptions();

            doc.Save(sNewPath, options);

            return sNewPath;
        }

        /// <summary>
        /// Places each frame of an image, such as the pages of a multi-page TIFF, into a new
        /// document saved as PDF; with bFramePerPage each frame after the first starts a new
        /// section on a new page, otherwise no break is inserted.
        /// </summary>
        public static string smallImageToPDF(string sPath, bool bFramePerPage, string sPDFName = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();

            Aspose.Words.Document doc = new Aspose.Words.Document();
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);

            using (System.Drawing.Image im = System.Drawing.Image.FromFile(sPath))
            {
                System.Drawing.Imaging.FrameDimension dim = new System.Drawing.Imaging.FrameDimension(im.FrameDimensionsList[0]);
                int iCount = im.GetFrameCount(dim);

                for (int i = 0; i < iCount; i++)
                {
                    if ((bFramePerPage) && (i != 0))
                    {
                        builder.InsertBreak(Aspose.Words.BreakType.SectionBreakNewPage);
                    }

                    im.SelectActiveFrame(dim, i);

                    Aspose.Words.PageSetup ps1 = builder.PageSetup;
                    // The border is 10% of each pixel dimension, truncated; without printer
                    // settings the page is the image plus border, and the image sits half a border
                    // in from the top-left corner.
                    int borderAdjX = (int)(im.Width * 0.1);
                    int borderAdjY = (int)(im.Height * 0.1);


                    if (!FAPrinterSettings.isPrinterSettingsNull(ps))
                    {
                        // With printer settings the page takes the paper size, converted from
                        // hundredths of an inch to points, and not the image size.
                        ps1.PageWidth = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.PaperSize.Width / 100.0);
                        ps1.PageHeight = Aspose.Words.ConvertUtil.InchToPoint(ps.DefaultPageSettings.PaperSize.Height / 100.0);
                    }
                    else
                    {
                        // A 1000 by 800 pixel frame at 100 DPI gets borders of 100 and 80, a page
                        // of 1100 by 880 pixels, 792 by 633.6 points, and offsets of 36 and 28.8
                        // points.
                        ps1.PageWidth = Aspose.Words.ConvertUtil.PixelToPoint(im.Width + borderAdjX, im.HorizontalResolution);
                        ps1.PageHeight = Aspose.Words.ConvertUtil.PixelToPoint(im.Height + borderAdjY, im.VerticalResolution);
                    }

                    // iHeight comes from the pixel width and iWidth from the pixel height;
                    // InsertImage takes width then height and gets iHeight, iWidth, so the image
                    // keeps its own size, 720 by 576 points above.
                    double iWidth = Aspose.Words.ConvertUtil.PixelToPoint(im.Height, im.VerticalResolution);
                    double iHeight = Aspose.Words.ConvertUtil.PixelToPoint(im.Width, im.HorizontalResolution);

                    // Both position offsets are converted from pixels to points at the image's
                    // own DPI.
                    builder.InsertImage(im,
                            Aspose.Words.Drawing.RelativeHorizontalPosition.Page, Aspose.Words.ConvertUtil.PixelToPoint(borderAdjX * 0.5, im.HorizontalResolution),
                            Aspose.Words.Drawing.RelativeVerticalPosition.Page, Aspose.Words.ConvertUtil.PixelToPoint(borderAdjY * 0.5, im.VerticalResolution),
                            iHeight, iWidth, Aspose.Words.Drawing.WrapType.None);
                }
            }

            string sN = sPDFName;
            // The default appends ".pdf" to the full path, so "scan.tif" becomes "scan.tif.pdf"
            // before Util.getUniqueName.
            if (sPDFName == "")
            {
                sN = Util.getUniqueName(sPath + ".pdf", "");
            }

            doc.Save(sN);

            return sN;
        }

        /// <summary>
        /// Adds wmT as two grey text shapes, top and bottom center of the page and behind the text,
        /// to the primary, first-page and even headers of each section, then saves over sPath.
        /// </summary>
        public static void wm(string sPath, string wmT)
        {
            FAAsposeLicence.setLicence();

            Aspose.Words.Document doc = new Aspose.Words.Document(sPath);

            //Add a section if there are no pages, so at least one section exists.
            if (doc.PageCount == 0)
            {
                Aspose.Words.Run docRun = new Aspose.Words.Run(doc, Aspose.Words.ControlChar.PageBreak);
                Aspose.Words.Section section = new Aspose.Words.Section(doc);
                section.AppendChild(docRun);
                doc.AppendChild(section);
            }

            Aspose.Words.Drawing.Shape textTop = new Aspose.Words.Drawing.Shape(doc, Aspose.Words.Drawing.ShapeType.TextPlainText);

            // Both sizes come from the first page: 842 high by 595 wide gives font size 16 and
            // shape width 297.
            int fontSize = (int)(doc.GetPageInfo(0).HeightInPoints / 50);
            int iWidth = (int)(doc.GetPageInfo(0).WidthInPoints / 2);

            textTop.TextPath.Text = wmT;
            textTop.TextPath.FontFamily = "Arial";
            textTop.TextPath.Size = fontSize;
            textTop.Width = iWidth;
            textTop.Height = fontSize;
            textTop.Fill.Color = System.Drawing.Color.Gray;
            textTop.Stroke.Color = System.Drawing.Color.Gray;
            textTop.RelativeHorizontalPosition = Aspose.Words.Drawing.RelativeHorizontalPosition.Page;
            textTop.RelativeVerticalPosition = Aspose.Words.Drawing.RelativeVerticalPosition.Page;
            textTop.WrapType = Aspose.Words.Drawing.WrapType.Tight;
            textTop.AllowOverlap = true;
            textTop.BehindText = true;
            textTop.VerticalAlignment = Aspose.Words.Drawing.VerticalAlignment.Top;
            textTop.HorizontalAlignment = Aspose.Words.Drawing.HorizontalAlignment.Center;

            Aspose.Words.Drawing.Shape textBottom = new Aspose.Words.Drawing.Shape(doc, Aspose.Words.Drawing.ShapeType.TextPlainText);

            textBottom.TextPath.Text = wmT;
            textBottom.TextPath.FontFamily = "Arial";
            textBottom.Width = iWidth;
            textBottom.TextPath.Size = fontSize;
            textBottom.Height = fontSize;
            textBottom.Fill.Color = System.Drawing.Color.Gray;
            textBottom.Stroke.Color = System.Drawing.Color.Gray;
            textBottom.RelativeHorizontalPosition = Aspose.Words.Drawing.RelativeHorizontalPosition.Page;
            textBottom.RelativeVerticalPosition = Aspose.Words.Drawing.RelativeVerticalPosition.Page;
            textBottom.WrapType = Aspose.Words.Drawing.WrapType.Tight;
            textBottom.AllowOverlap = true;
            textBottom.BehindText = true;
            textBottom.VerticalAlignment = Aspose.Words.Drawing.VerticalAlignment.Bottom;
            textBottom.HorizontalAlignment = Aspose.Words.Drawing.HorizontalAlignment.Center;

            // The paragraph is only a template; each header gets its own deep clone.
            Aspose.Words.Paragraph para = new Aspose.Words.Paragraph(doc);
            para.AppendChild(textTop);
            para.AppendChild(textBottom);

            foreach (Aspose.Words.Section s in doc.Sections)
            {
                // Filling all three header types puts the marks in whichever header a page uses;
                // calling wm again adds a second set, as existing header content is kept.
                insertWPInSections(para, s, Aspose.Words.HeaderFooterType.HeaderPrimary);
                insertWPInSections(para, s, Aspose.Words.HeaderFooterType.HeaderFirst);
                insertWPInSections(para, s, Aspose.Words.HeaderFooterType.HeaderEven);
            }

            doc.Save(sPath);
        }

        /// <summary>
        /// Creates and registers an empty header of type hft when the section lacks one, then
        /// appends a deep copy of p.
        /// </summary>
        private static void insertWPInSections(Aspose.Words.Paragraph p, Aspose.Words.Section s, Aspose.Words.HeaderFooterType hft)
        {
            Aspose.Words.HeaderFooter hf = s.HeadersFooters[hft];
            if (hf == null)
            {
                hf = new Aspose.Words.HeaderFooter(s.Document, hft);
                s.HeadersFooters.Add(hf);
            }

            hf.AppendChild(p.Clone(true));
        }
    }
}

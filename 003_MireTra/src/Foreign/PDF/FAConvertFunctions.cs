/*
 * Converts files with Aspose.Pdf: a PDF to TIFF, an HTML file to PDF, and a text stamp on every
 * page of a PDF in place. Each public method calls FAAsposeLicence.setLicence before touching
 * Aspose. Printer settings, when passed, drive the output, and the extra TIFF and orientation
 * options are read only from an FAPrinterSettings. Without an output path, one is built from the
 * source path through Util.getUniqueName, and the path actually written is returned.
 */
using System;
using System.Text;
using System.IO;
using MireTra.Agnostic.Printing;

namespace MireTra.Foreign.PDF
{
    public static class FAConvertFunctions
    {
        /// <summary>
        /// Trims and lowercases the name, so " A4 " gives A4; any name outside the list, such as
        /// "letter", returns null, which pdfToTiff reads as no page size.
        /// </summary>
        private static Aspose.Pdf.PageSize pageSizeFromName(string sName)
        {
            sName = sName.Trim().ToLower();

            switch (sName)
            {
                case "a0":
                    return Aspose.Pdf.PageSize.A0;
                case "a1":
                    return Aspose.Pdf.PageSize.A1;
                case "a2":
                    return Aspose.Pdf.PageSize.A2;
                case "a3":
                    return Aspose.Pdf.PageSize.A3;
                case "a4":
                    return Aspose.Pdf.PageSize.A4;
                case "a5":
                    return Aspose.Pdf.PageSize.A5;
                case "a6":
                    return Aspose.Pdf.PageSize.A6;
                case "b5":
                    return Aspose.Pdf.PageSize.B5;
                case "pagelegal":
                    return Aspose.Pdf.PageSize.PageLegal;
                case "pageledger":
                    return Aspose.Pdf.PageSize.PageLedger;
                case "pageletter":
                    return Aspose.Pdf.PageSize.PageLetter;
                case "p11x17":
                    return Aspose.Pdf.PageSize.P11x17;
            }

            return null;
        }

        /// <summary>
        /// Renders the PDF at sPath into a TIFF file at 300 DPI unless an FAPrinterSettings sets
        /// its own resolution; a plain PrinterSettings keeps 300 DPI, default TiffSettings and no
        /// page size.
        /// </summary>
        public static string pdfToTiff(string sPath, string sTiffPath = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();

            using (Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(sPath))
            {
                Aspose.Pdf.Devices.Resolution res = new Aspose.Pdf.Devices.Resolution(300);
                Aspose.Pdf.Devices.TiffSettings tiffSettings = new Aspose.Pdf.Devices.TiffSettings();

                Aspose.Pdf.PageSize ps2 = null;
                if(!FAPrinterSettings.isPrinterSettingsNull(ps) && (ps is FAPrinterSettings))
                {
                    res = new Aspose.Pdf.Devices.Resolution((ps as FAPrinterSettings).tiff_resolution);
                    tiffSettings.SkipBlankPages = (ps as FAPrinterSettings).tiff_skip_blank_pages;

                    // An empty tiff_page_size skips the lookup, and an unknown name also leaves
                    // ps2 null; both fall back to the TiffDevice constructor without a page size.
                    if ((ps as FAPrinterSettings).tiff_page_size != "")
                    {
                        ps2 = FAConvertFunctions.pageSizeFromName((ps as FAPrinterSettings).tiff_page_size);
                    }
                }

                Aspose.Pdf.Devices.TiffDevice tiffDevice;

                if (ps2 != null)
                {
                    tiffDevice = new Aspose.Pdf.Devices.TiffDevice(ps2, res, tiffSettings);
                }
                else
                {
                    tiffDevice = new Aspose.Pdf.Devices.TiffDevice(res, tiffSettings);
                }

                
                // With no target the name is derived from the PDF path with a ".tiff" suffix; a
                // given target also goes through Util.getUniqueName with an empty suffix, so
                // callers should use the returned path.
                if (sTiffPath == "")
                {
                    sTiffPath = Util.getUniqueName(sPath, ".tiff");
                }
                else
                {
                    sTiffPath = Util.getUniqueName(sTiffPath, "");
                }

                tiffDevice.Process(pdfDocument, sTiffPath);
            }

            return sTiffPath;
        }

        /// <summary>
        /// Reads the HTML file as UTF-8, has the Aspose.Pdf.Generator API apply UTF-8 always, and
        /// saves a PDF, by default named from sPath with ".pdf".
        /// </summary>
        public static string htmlToPDF(string sPath, System.Drawing.Printing.PrinterSettings ps, string sPDFPath = "")
        {
            FAAsposeLicence.setLicence();

            if (sPDFPath == "")
            {
                sPDFPath = Util.getUniqueName(sPath, ".pdf");
            }

            var stringHtml = File.ReadAllText(sPath, Encoding.UTF8);

            Aspose.Pdf.Generator.Pdf pdf = new Aspose.Pdf.Generator.Pdf();

            pdf.HtmlInfo.CharSet = "UTF-8";
            pdf.HtmlInfo.CharsetApplyingLevelOfForce = Aspose.Pdf.Generator.HtmlInfo.CharsetApplyingForceLevel.ApplyAlways;

            pdf.BindHTML(stringHtml, "");

            if (!FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                if (ps.DefaultPageSettings.PaperSize != null)
                {
                    // System.Drawing paper sizes are in hundredths of an inch and are converted
                    // to points.
                    pdf.PageSetup.PageHeight = ps.DefaultPageSettings.PaperSize.Height * 0.72f;
                    pdf.PageSetup.PageWidth = ps.DefaultPageSettings.PaperSize.Width * 0.72f;
                }

                // Margins use the same conversion as the paper size: a 100 margin, one inch,
                // becomes 72 points.
                pdf.PageSetup.Margin.Top = ps.DefaultPageSettings.Margins.Top * 0.72f;
                pdf.PageSetup.Margin.Bottom = ps.DefaultPageSettings.Margins.Bottom * 0.72f;
                pdf.PageSetup.Margin.Left = ps.DefaultPageSettings.Margins.Left * 0.72f;
                pdf.PageSetup.Margin.Right = ps.DefaultPageSettings.Margins.Right * 0.72f;

                // These hold the paper size just set, or the generator's HTML page size when the
                // printer reports none; only the non-auto branch below uses them.
                float iTempHeight = ps.DefaultPageSettings.PaperSize != null ? pdf.PageSetup.PageHeight : pdf.HtmlInfo.PageHeight;
                float iTempWidth = ps.DefaultPageSettings.PaperSize != null ? pdf.PageSetup.PageWidth : pdf.HtmlInfo.PageWidth;

                // Swaps width and height when the page shape disagrees with Landscape: Letter, 850
                // by 1100 hundredths, gives 612 by 792 points, and with Landscape true it becomes
                // 792 wide by 612 high. IsLandScape is set only when a swap happens.
                if (ps is FAPrinterSettings && (ps as FAPrinterSettings).print_orient_auto)
                {
                    if ((pdf.PageSetup.PageWidth > pdf.PageSetup.PageHeight && !ps.DefaultPageSettings.Landscape) ||
                        (pdf.PageSetup.PageWidth < pdf.PageSetup.PageHeight && ps.DefaultPageSettings.Landscape))
                    {
                        float iSwitch = pdf.PageSetup.PageWidth;
                        pdf.PageSetup.PageWidth = pdf.HtmlInfo.PageWidth = pdf.PageSetup.PageHeight;
                        pdf.PageSetup.PageHeight = pdf.HtmlInfo.PageHeight = iSwitch;
                        pdf.HtmlInfo.IsLandScape = ps.DefaultPageSettings.Landscape;
                    }
                }
                else
                {
                    // Here the swap uses the printer paper size set above, or the HtmlInfo page
                    // size when there is none.
                    if (ps.DefaultPageSettings.Landscape && iTempHeight > iTempWidth)
                    {
                        float iS = iTempWidth;
                        iTempWidth = iTempHeight;
                        iTempHeight = iS;
                    }

                    // Here IsLandScape always follows the printer flag, and the size goes to both
                    // PageSetup and HtmlInfo so the HTML layout and the PDF page agree.
                    pdf.HtmlInfo.IsLandScape = ps.DefaultPageSettings.Landscape;
                    pdf.PageSetup.PageWidth = pdf.HtmlInfo.PageWidth = iTempWidth;
                    pdf.PageSetup.PageHeight = pdf.HtmlInfo.PageHeight = iTempHeight;
                }
            }

            pdf.Save(sPDFPath);

            return sPDFPath;
        }

        /// <summary>
        /// Stamps wmT as centered bold black Arial text on each page and saves over sPath; a PDF
        /// with no pages first gets one blank page.
        /// </summary>
        public static void wm(string sPath, string wmT)
        {
            FAAsposeLicence.setLicence();

            using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(sPath))
            {
                int iPageNums = doc.Pages.Count;

                if (iPageNums == 0)
                {
                    doc.Pages.Add();

                    iPageNums = 1;
                }

                Aspose.Pdf.TextStamp stmp = new Aspose.Pdf.TextStamp(wmT);

                stmp.TextState.Font = Aspose.Pdf.Text.FontRepository.FindFont("Arial");
                stmp.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Bold;
                stmp.TextState.ForegroundColor = Aspose.Pdf.Color.Black;
                stmp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                stmp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;

                // Aspose.Pdf numbers pages from 1, hence i + 1. The font size follows each page's
                // trim box width: 595 points gives 595 × 0.9 = 535.5, divided by 37 and truncated
                // to 14.
                for (int i = 0; i < iPageNums; i++)
                {
                    double docWidth = doc.Pages[i + 1].TrimBox.Width;
                    double mSize = docWidth * 0.9;
                    int fSize = (int)(mSize / 37);

                    stmp.TextState.FontSize = (float)fSize;
                    // One stamp object is reused for all pages, with its font size set from the
                    // current page just before each AddStamp.
                    doc.Pages[i + 1].AddStamp(stmp);
                }

                doc.Save(sPath);
            }
                
        }
    }
}

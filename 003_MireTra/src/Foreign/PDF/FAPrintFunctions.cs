/*
 * Prints a PDF through an Aspose.Pdf PdfViewer with no dialog. Files over 100 pages or over
 * 3,000,000 by Util.getMemSize go through PrintLargePdf, smaller ones are bound and printed. An
 * FAPrinterSettings adds scaling, centering, paper matching, automatic orientation and the job
 * name; paper matching and orientation write into the caller's PrinterSettings, so the object
 * passed in is changed.
 */
using System.IO;
using MireTra.Agnostic.Printing;

namespace MireTra.Foreign.PDF
{
    public static class FAPrintFunctions
    {
        public static void print(string sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();

            int iPageCount = FAReadFunctions.getPageCount(sPath);
            long sSize = Util.getMemSize(sPath);

            using (Aspose.Pdf.Facades.PdfViewer viewer = new Aspose.Pdf.Facades.PdfViewer())
            {
                viewer.PrintPageDialog = false;

                bool bUsePageSettings = true;
                if (!FAPrinterSettings.isPrinterSettingsNull(ps))
                {
                    // If reading the resolution throws, bUsePageSettings turns false and the
                    // small-file path prints with PrintDocument and no settings; the large-file
                    // path ignores this flag.
                    try
                    {
                        viewer.Resolution = ps.DefaultPageSettings.PrinterResolution.X;

                        // AutoRotate is decided from Landscape as passed in, before
                        // print_orient_auto below may change it.
                        if (ps.DefaultPageSettings.Landscape)
                        {
                            viewer.AutoRotate = true;
                        }
                    }
                    catch
                    {
                        bUsePageSettings = false;
                    }

                    if (ps is FAPrinterSettings)
                    {
                        viewer.AutoResize = (ps as FAPrinterSettings).pdf_autoscale;

                        if ((ps as FAPrinterSettings).pdf_center_y)
                        {
                            viewer.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                        }

                        if ((ps as FAPrinterSettings).pdf_center_x)
                        {
                            viewer.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                        }

                        // Turns the first page's points into hundredths of an inch, the
                        // System.Drawing paper unit: 612 by 792 points is 8.5 by 11 inches, so 850
                        // by 1100; the paper Util.getPaperSizeToFit returns replaces the caller's.
                        if ((ps as FAPrinterSettings).pdf_match_page_size)
                        {
                            double[] iSize = FAReadFunctions.getPageSize(sPath, 1);
                            double iPDFInchWidthOf72PPI = iSize[0] / 72;
                            double iPDFInchHeightOf72PPI = iSize[1] / 72;
                            int iIWidth300PPI = (int)(iPDFInchWidthOf72PPI * 100);
                            int iIHeight300PPI = (int)(iPDFInchHeightOf72PPI * 100);
                            ps.DefaultPageSettings.PaperSize = Util.getPaperSizeToFit(ps.PrinterName, iIWidth300PPI, iIHeight300PPI, true);
                        }

                        // Wider than tall sets Landscape; taller or square sets portrait.
                        if ((ps as FAPrinterSettings).print_orient_auto)
                        {
                            double[] iSize = FAReadFunctions.getPageSize(sPath, 1);
                            if (iSize[0] > iSize[1])
                            {
                                ps.DefaultPageSettings.Landscape = true;
                            }
                            else
                            {
                                ps.DefaultPageSettings.Landscape = false;
                            }
                        }

                        // A plain PrinterSettings sets no job name; only the branch without
                        // settings falls back to the file name.
                        viewer.PrinterJobName = (ps as FAPrinterSettings).document_spooler_name;
                    }
                }
                else
                {
                    viewer.PrinterJobName = Path.GetFileNameWithoutExtension(sPath);
                }


                if ((iPageCount > 100) || (sSize > 3000000))
                {
                    // Without printer settings the default printer settings are used on this path.
                    if ((ps != null) && (ps.DefaultPageSettings != null))
                    {
                        viewer.PrintLargePdf(sPath, ps.DefaultPageSettings, ps);
                    }
                    else
                    {
                        // A non-null ps is used here even when its DefaultPageSettings is null;
                        // only a null ps is replaced by new PrinterSettings.
                        viewer.PrintLargePdf(sPath, ps ?? new System.Drawing.Printing.PrinterSettings());
                    }
                }
                else
                {
                    viewer.BindPdf(sPath);

                    if ((ps != null) && (ps.DefaultPageSettings != null) && (bUsePageSettings == true))
                    {
                        viewer.PrintDocumentWithSettings(ps.DefaultPageSettings, ps);
                    }
                    else
                    {
                        viewer.PrintDocument();
                    }
                }

                viewer.Close();
            }
        }
    }
}

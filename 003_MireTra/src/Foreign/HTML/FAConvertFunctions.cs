/*
 * Converts an HTML file to a PDF and returns the path written. When printer settings are supplied,
 * their margins and landscape flag shape the Aspose load options, and the application's own
 * settings type can instead send the file through a temporary Word document or through the PDF
 * module's HTML converter. Otherwise Aspose.Pdf renders the HTML directly and saves the result.
 */
using System;

namespace MireTra.Foreign.HTML
{
    /// <summary>
    /// Class containing the conversion functions for Html files to other extensions
    /// Uses Aspose wherever possible
    /// </summary>
    public static class FAConvertFunctions
    {
        

        /// <summary>
        /// Converts an html/htm file to a pdf
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static String toPDF(String sPath, String sPDFPath = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();
            
            Aspose.Pdf.HtmlLoadOptions hlo = new Aspose.Pdf.HtmlLoadOptions();
            if (!MireTra.Agnostic.Printing.FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                // The margin order here is left, bottom, right, top, converted from hundredths of
                // an inch to points.
                hlo.PageInfo.Margin = new Aspose.Pdf.MarginInfo(ps.DefaultPageSettings.Margins.Left * 0.72, ps.DefaultPageSettings.Margins.Bottom * 0.72, ps.DefaultPageSettings.Margins.Right * 0.72, ps.DefaultPageSettings.Margins.Top * 0.72);
                // Landscape swaps the default page width and height, so the page keeps its size
                // but turns sideways.
                if (ps.DefaultPageSettings.Landscape)
                {
                    hlo.PageInfo.IsLandscape = ps.DefaultPageSettings.Landscape;
                    double iTemp = hlo.PageInfo.Width;
                    hlo.PageInfo.Width = hlo.PageInfo.Height;
                    hlo.PageInfo.Height = iTemp;
                }
                // The Word route is checked first, so if both conversion flags are set, the PDF
                // engine route is never taken.
                if (ps is MireTra.Agnostic.Printing.FAPrinterSettings && ((MireTra.Agnostic.Printing.FAPrinterSettings)ps).html_convert_doc)
                {
                    String sDoc = MireTra.Foreign.Word.FAConvertFunctions.htmlToDoc(sPath, ps as MireTra.Agnostic.Printing.FAPrinterSettings);
                    // The intermediate document is deleted in the finally block whether or not the
                    // PDF conversion throws.
                    try
                    {
                        sPDFPath = MireTra.Foreign.Word.FAConvertFunctions.toPDF(sDoc, sPDFPath);
                    }
                    catch { throw; }
                    finally { Util.deleteFile(sDoc); }
                    return sPDFPath;
                }
                else
                if (ps is MireTra.Agnostic.Printing.FAPrinterSettings && ((MireTra.Agnostic.Printing.FAPrinterSettings)ps).html_convert_pdf_engine)
                {
                    sPDFPath = MireTra.Foreign.PDF.FAConvertFunctions.htmlToPDF(sPath, ps as MireTra.Agnostic.Printing.FAPrinterSettings, sPDFPath);
                    return sPDFPath;
                }
            }
            using (Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(sPath, hlo))
            {
                // An empty target goes next to the source with a .pdf extension. The source file
                // itself exists, so C:\x\a.html becomes C:\x\a001.pdf, or a002.pdf if that name is
                // taken. A path the caller supplies is used as given.
                if (sPDFPath == "") sPDFPath = Util.getUniqueName(sPath, ".pdf");

                pdfDocument.Save(@sPDFPath);
            }
            return sPDFPath;
        }
    }
}

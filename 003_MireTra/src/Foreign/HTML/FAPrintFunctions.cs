using System;

namespace MireTra.Foreign.HTML
{
    /// <summary>
    /// Class that holds most of the image print functions for the applicaiton
    /// Serves as a dependance injection resource
    /// </summary>
    public static class FAPrintFunctions
    {

        /// <summary>
        /// Sets up the print for HTML Files
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void print(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();

            bool bPDFrinter = true;
            String sPDF = "";
            if (!MireTra.Agnostic.Printing.FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                if (ps is MireTra.Agnostic.Printing.FAPrinterSettings && ((MireTra.Agnostic.Printing.FAPrinterSettings)ps).html_convert_doc)
                {
                    sPDF = MireTra.Foreign.Word.FAConvertFunctions.htmlToDoc(sPath, ps as MireTra.Agnostic.Printing.FAPrinterSettings);
                    MireTra.Foreign.Word.FAPrintFunctions.print(sPDF, ps);
                    // Prevents a second print through the PDF route.
                    bPDFrinter = false;
                }

                if (bPDFrinter)
                {
                    sPDF = FAConvertFunctions.toPDF(sPath, "", ps);
                    MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
                }
            }
            else { throw new ArgumentNullException(typeof(System.Drawing.Printing.PrinterSettings).FullName); }
            // The temporary file is deleted only if printing returned without throwing.
            if (sPDF != "") Util.deleteFile(sPDF);

        }
    }
}

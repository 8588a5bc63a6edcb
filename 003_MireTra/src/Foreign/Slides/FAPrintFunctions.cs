using System;
using Aspose.Slides;

namespace MireTra.Foreign.Slides
{
    /// <summary>
    /// Class that holds most of the image print functions for the applicaiton
    /// Serves as a dependance injection resource
    /// </summary>
    public static class FAPrintFunctions
    {

        /// <summary>
        /// Print function that prints the pdf associated with the document
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void print(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();
            if (!MireTra.Agnostic.Printing.FAPrinterSettings.isPrinterSettingsNull(ps))
            {
                Aspose.Slides.Presentation p = new Aspose.Slides.Presentation(sPath);
                if (ps is MireTra.Agnostic.Printing.FAPrinterSettings)
                {
                    if (((MireTra.Agnostic.Printing.FAPrinterSettings)ps).print_orient_auto)
                    {
                        // Automatic orientation always means landscape here.
                        ps.DefaultPageSettings.Landscape = true;
                    }

                    p.Print(ps, ((MireTra.Agnostic.Printing.FAPrinterSettings)ps).document_spooler_name);
                }
                else
                {
                    p.Print(ps);
                }
            }
            else { throw new ArgumentNullException(typeof(System.Drawing.Printing.PrinterSettings).FullName); }
        }
    }
}

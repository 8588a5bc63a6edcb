using System;

using Aspose.Imaging.FileFormats.Cad;
using Aspose.Imaging.FileFormats.Tiff;
using Aspose.Imaging.ImageOptions;
using Aspose.Imaging.FileFormats.Psd;
using System.Drawing.Imaging;
using MireTra.Foreign.PDF;
using MireTra.Foreign.Word;


namespace MireTra.Foreign.Images
{
    /// <summary>
    /// Class that holds most of the image print functions for the applicaiton
    /// Serves as a dependance injection resource
    /// </summary>
    public static class FAPrintFunctions
    {

        /// <summary>
        /// Converts a Tiff image to a Pdf format, with every page being a tiff frame
        /// then prints the Pdf to the required printer
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void printTiffFramePerPage(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {

            FAAsposeLicence.setLicence();
            String sPDF = MireTra.Foreign.Word.FAConvertFunctions.smallImageToPDF(sPath, true);
            MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
            // The temporary PDF is deleted only when printing returns without throwing.
            Util.deleteFile(sPDF);
        }

        /// <summary>
        /// Puts every frame of the tiff in a pdf, then prints accordingly, this is due to word print limitations
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void printTiffAllFrames(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {

            FAAsposeLicence.setLicence();
            String sPDF = MireTra.Foreign.Word.FAConvertFunctions.smallImageToPDF(sPath, false);
            MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
            Util.deleteFile(sPDF);
        }

        /// <summary>
        /// Print function to accomadate a simple image
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void printSimpleImage(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();
            String sPDF = FAConvertFunctions.simpleImageToPDF(sPath);
            MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
            Util.deleteFile(sPDF);
        }
        /// <summary>
        /// Print function to accomadate a cad image
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void printCadImage(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();
            String sPDF = FAConvertFunctions.cadImageToPDF(sPath);
            MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
            Util.deleteFile(sPDF);
        }

        /// <summary>
        /// Print function to accomadate a psd image
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="ps"></param>
        public static void printPsdImage(String sPath, System.Drawing.Printing.PrinterSettings ps)
        {
            FAAsposeLicence.setLicence();
            String sPDF = FAConvertFunctions.psdImageToPDF(sPath);
            MireTra.Foreign.PDF.FAPrintFunctions.print(sPDF, ps);
            Util.deleteFile(sPDF);
        }
    }
}

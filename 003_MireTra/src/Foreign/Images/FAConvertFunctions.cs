using System;

using System.Drawing;
using Aspose.Imaging.FileFormats.Cad;
using Aspose.Imaging.FileFormats.Tiff;
using Aspose.Imaging.ImageOptions;
using Aspose.Imaging.FileFormats.Psd;
using System.Drawing.Imaging;
using System.IO;


namespace MireTra.Foreign.Images
{
    /// <summary>
    /// Class containing Image Convert Functions
    /// </summary>
    public static class FAConvertFunctions
    {        
        /// <summary>
        /// Converts an two dimensional image to a pdf file
        /// <para>Auto Finds width and height and converts it to a pdf</para>
        /// <para>If <c>null</c> image </para>
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static String layeredImageToPDF(String sPath, bool bLayerPerPage, String sPDFPath = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();
            return MireTra.Foreign.Word.FAConvertFunctions.smallImageToPDF(sPath, bLayerPerPage, sPDFPath, ps);
        }

        /// <summary>
        /// Converts an two dimensional image to a pdf file
        /// <para>Auto Finds width and height and converts it to a pdf</para>
        /// <para>If <c>null</c> image </para>
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <returns></returns>
        public static String simpleImageToPDF(String sPath, String sPDFPath = "")
        {
            // Loads the PDF licence instead of the imaging one because the page is built with the
            // PDF generator.
            MireTra.Foreign.PDF.FAAsposeLicence.setLicence();
            Aspose.Pdf.Generator.ImageFileType fType = FAReadFunctions.getSimpleImageType(sPath);
            Aspose.Pdf.Generator.Rectangle r = FAReadFunctions.getImageDimensions(sPath);
            Aspose.Pdf.Generator.Pdf p = new Aspose.Pdf.Generator.Pdf();
            Aspose.Pdf.Generator.Section s = p.Sections.Add();
            Aspose.Pdf.Generator.Image im = new Aspose.Pdf.Generator.Image(s);
            // The page takes the image's pixel size, so the image fills one page at its own
            // dimensions.
            s.PageInfo.PageWidth = r.Width;
            s.PageInfo.PageHeight = r.Height;
            im.ImageInfo.File = sPath;
            im.ImageInfo.ImageFileType = fType;
            s.Paragraphs.Add(im);
            // With no target given, the PDF goes beside the source with a .pdf extension, numbered
            // if that name is taken.
            if (sPDFPath == "") sPDFPath = Util.getUniqueName(sPath, ".pdf");
            else sPDFPath = Util.getUniqueName(sPDFPath);
            p.Save(sPDFPath);
            p = null; im = null;
            return sPDFPath;
        }

        /// <summary>
        /// Converts an psd image to a pdf file
        /// <para>Auto Finds width and height and converts it to a pdf</para>
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <returns></returns>
        public static String psdImageToPDF(String sPath, String sPDFPath = "")
        {
            FAAsposeLicence.setLicence();
            using (Aspose.Imaging.Image psd = Aspose.Imaging.Image.Load(sPath))
            {
                Aspose.Imaging.ImageOptions.PdfOptions psdOps = new Aspose.Imaging.ImageOptions.PdfOptions();
                if (sPDFPath == "") sPDFPath = Util.getUniqueName(sPath, ".pdf");
                else sPDFPath = Util.getUniqueName(sPDFPath);
                psd.Save(sPDFPath, psdOps);
            }
            return sPDFPath;
        }

        /// <summary>
        /// Converts an cad image to a pdf file
        /// <para>Auto Finds width and height and converts it to a pdf</para>
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sPDFPath"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static String cadImageToPDF(String sPath, String sPDFPath = "", System.Drawing.Printing.PrinterSettings ps = null)
        {
            FAAsposeLicence.setLicence();
            using (Aspose.Imaging.Image dwg = Aspose.Imaging.Image.Load(sPath))
            {
                CadRasterizationOptions rasterizationOptions = new CadRasterizationOptions();

                if (!MireTra.Agnostic.Printing.FAPrinterSettings.isPrinterSettingsNull(ps))
                {
                    if (ps is MireTra.Agnostic.Printing.FAPrinterSettings)
                    {
                        MireTra.Agnostic.Printing.FAPrinterSettings fps = (MireTra.Agnostic.Printing.FAPrinterSettings)ps;
                        if (fps.background_color != "")
                            rasterizationOptions.BackgroundColor = FAUtilFunctions.StringToAsposeColor(fps.background_color);

                        if (fps.pen_color != "")
                            rasterizationOptions.DrawColor = FAUtilFunctions.StringToAsposeColor(fps.pen_color);

                        // When no pixel size is set, width falls back to the image height and
                        // height to the image width, turning the page.
                        if (fps.x_pixels != 0)
                            rasterizationOptions.PageWidth = fps.x_pixels;
                        else
                            rasterizationOptions.PageWidth = dwg.Height;

                        if (fps.y_pixels != 0)
                            rasterizationOptions.PageHeight = fps.y_pixels;
                        else
                            rasterizationOptions.PageHeight = dwg.Width;
                    }


                }

                PdfOptions pdfOps = new PdfOptions { VectorRasterizationOptions = rasterizationOptions };
                if (sPDFPath == "") sPDFPath = Util.getUniqueName(sPath, ".pdf");
                else sPDFPath = Util.getUniqueName(sPDFPath);
                dwg.Save(sPDFPath, pdfOps);
            }
            return sPDFPath;
        }

        /// <summary>
        /// This should really be it's own thing but it's here at the moment
        /// This function creates a watermark over the given image
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="wmT"></param>
        public static void wm(String sPath, String wmT) 
        {
            FAAsposeLicence.setLicence();

            String sTemp = sPath;
            // Cache-only mode keeps image data in the cache rather than loading it all into
            // memory.
            Aspose.Imaging.Cache.CacheType = Aspose.Imaging.CacheType.CacheOnly;
            using (Aspose.Imaging.Image image = Aspose.Imaging.Image.Load(sPath))
            {
                Aspose.Imaging.ImageOptionsBase saveOp = FAReadFunctions.getOptionsBase(sPath);

                //SIZE of image * percentage * 1 fontsize equals 38 pixel width
                int iS = (int)((double)image.Width * 0.9 * 0.026);
                if (iS < 10) iS = 10;

                Aspose.Imaging.Graphics graphics = new Aspose.Imaging.Graphics(image);
                Aspose.Imaging.Font font = new Aspose.Imaging.Font("Arial", iS, Aspose.Imaging.FontStyle.Bold);
                Aspose.Imaging.Brushes.SolidBrush brush = new Aspose.Imaging.Brushes.SolidBrush(Aspose.Imaging.Color.Gray);
                brush.Opacity = 0.8f;
                // The text starts two font sizes above the bottom edge, leaving room for one line.
                graphics.DrawString(wmT, font, brush, new Aspose.Imaging.PointF(0, image.Height - (iS*2)));
                // The stamped copy is written to a new numbered name because the source is still
                // open for reading.
                sTemp = Util.getUniqueName(sPath, "");
                image.Save(sTemp, saveOp);
            }

            // The original is removed only after the stamped copy is saved and the image is
            // released.
            Util.deleteFile(sPath);
            Util.moveFile(sTemp, sPath, true);
        }
    }
}

using System;
using System.Linq;

using System.Drawing;
using Aspose.Imaging.FileFormats.Cad;
using Aspose.Imaging.FileFormats.Tiff;
using Aspose.Imaging.ImageOptions;
using Aspose.Imaging.FileFormats.Psd;
using System.Drawing.Imaging;
using System.IO;
using MireTra.Foreign.PDF;

namespace MireTra.Foreign.Images
{
    /// <summary>
    /// Class containing functions to find information about images etc
    /// </summary>
    public static class FAReadFunctions
    {
        /// <summary>
        /// Gets the size of the image using the Aspose Imaging DLL
        /// <para>Alternatively uses the<see cref="Image"/> FromFile and gets the width and height properties</para>
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static Aspose.Pdf.Generator.Rectangle getImageDimensions(String sPath) {
            FAAsposeLicence.setLicence();
            Aspose.Pdf.Generator.Rectangle r = null;
            try
            {
                using (Aspose.Imaging.Image image = Aspose.Imaging.Image.Load(sPath))
                {
                    r = new Aspose.Pdf.Generator.Rectangle(0, 0, (float)image.Width, (float)image.Height);
                }
            }
            catch
            {
                using (System.Drawing.Image im = System.Drawing.Image.FromFile(sPath))
                {
                    r = new Aspose.Pdf.Generator.Rectangle(0, 0, (float)im.Width, (float)im.Height);
                }
            }
            return r;
        }

        /// <summary>
        /// Get the right options base for <see cref="Aspose.Imaging.ImageOptions.ImageOptionsBase"/>
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static Aspose.Imaging.ImageOptionsBase getOptionsBase(String sPath) {
            // Format is chosen from the extension only; unknown extensions save as bitmap.
            String sType = Path.GetExtension(sPath).ToLower().Replace(".", "");
            switch (sType) {
                case "jpeg": case "jpg":
                    return new Aspose.Imaging.ImageOptions.JpegOptions();
                case "psd":
                    return new Aspose.Imaging.ImageOptions.PsdOptions();
                case "png":
                    return new Aspose.Imaging.ImageOptions.PngOptions();
                case "gif": case "giff":
                    return new Aspose.Imaging.ImageOptions.GifOptions();
                case "tif": case "tiff":
                    return new Aspose.Imaging.ImageOptions.TiffOptions();
                default:
                    return new Aspose.Imaging.ImageOptions.BmpOptions();
            }
        }

        /// <summary>
        /// Gets the appropriate Simple image type from the file extention,
        /// This is only used to convert images to a pdf, it does not
        /// support all images supported in this application
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static Aspose.Pdf.Generator.ImageFileType getSimpleImageType(String sPath) {
            String sType = Path.GetExtension(sPath).ToLower().Replace(".","");
            switch (sType)
            {
                case "bmp":
                    return Aspose.Pdf.Generator.ImageFileType.Bmp;
                case "jpeg":
                case "jpg":
                    return Aspose.Pdf.Generator.ImageFileType.Jpeg;
                case "png":
                    return Aspose.Pdf.Generator.ImageFileType.Png;
                case "gif":
                case "giff":
                    return Aspose.Pdf.Generator.ImageFileType.Gif;
                case "tif":
                case "tiff":
                    return Aspose.Pdf.Generator.ImageFileType.Tiff;
                default:
                    return Aspose.Pdf.Generator.ImageFileType.None;
            }
        }

        /// <summary>
        /// Gets the layer count from the psd image
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static int getPSDLayerCount(String sPath)
        {
            FAAsposeLicence.setLicence();
            int iCount = 1;
            // The cast throws if the file is not a psd, even when its extension says so.
            using (PsdImage psd = (PsdImage)Aspose.Imaging.Image.Load(sPath))
            {
                iCount = psd.Layers.Length;
            }
            return iCount;
        }

        /// <summary>
        /// Gets the image frame count from a tiff image
        /// Used to ensure it is listed properly in foxit reader
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static int getTiffLayerCount(String sPath)
        {
            FAAsposeLicence.setLicence();
            int iCount = 1;
            using (TiffImage tiff = (TiffImage)Aspose.Imaging.Image.Load(sPath))
            {
                iCount = tiff.Frames.Length;
            }
            return iCount;
         }
         /// <summary>
        /// Gets the layer count from a cad file
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
         public static int getCadLayerCount(String sPath)
         {
             FAAsposeLicence.setLicence();
             int iCount = 1;
             using (CadImage cad = (CadImage)Aspose.Imaging.Image.Load(sPath))
             {
                 iCount = cad.Layers.Count;
             }
             return iCount;
         }

         /// <summary>
         /// Gets the page count from a given image path
         /// </summary>
         /// <param name="sPath"></param>
         /// <returns></returns>
         public static int getPageCount(String sPath)
         {
             String sType = Path.GetExtension(sPath).ToLower().Replace(".", "");
             switch (sType)
             {
                 case "psd":
                     return getPSDLayerCount(sPath);
                 case "tif":
                 case "tiff":
                     return getTiffLayerCount(sPath);
                 case "dwg":
                 case "dxf":
                     return getCadLayerCount(sPath);
                 default:
                     return 1; //All other images only have 1 page
             }
         }
    }
}

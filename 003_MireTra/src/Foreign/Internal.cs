using System;
using System.IO;
using System.Text;

namespace MireTra.Foreign
{
    /// <summary>
    /// Marks what an unlicensed service puts out
    /// Called by the file prepper for every file it hands on
    /// </summary>
    public static class Internal
    {
        /// <summary>
        /// The watermark text put on every page and at the top of every text file
        /// </summary>
        public const String sWatermark = "UNLICENSED COPY";

        /// <summary>
        /// Stamps the watermark on every page of the pdf, saved in place
        /// </summary>
        /// <param name="sPath"></param>
        public static void wmPDF(String sPath)
        {
            MireTra.Foreign.PDF.FAConvertFunctions.wm(sPath, sWatermark);
        }

        /// <summary>
        /// Puts the watermark as the first line of the text file, saved in place
        /// The bytes of the file are kept as they are, after a byte order mark if there is one
        /// </summary>
        /// <param name="sPath"></param>
        public static void wmText(String sPath)
        {
            byte[] bContent = File.ReadAllBytes(sPath);
            byte[] bBOM = Encoding.UTF8.GetPreamble();
            int iStart = 0;
            if (bContent.Length >= bBOM.Length && bContent[0] == bBOM[0] && bContent[1] == bBOM[1] && bContent[2] == bBOM[2]) iStart = bBOM.Length;

            using (FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bContent, 0, iStart);
                byte[] bLine = Encoding.UTF8.GetBytes(sWatermark + "\r\n");
                fs.Write(bLine, 0, bLine.Length);
                fs.Write(bContent, iStart, bContent.Length - iStart);
            }
        }
    }
}

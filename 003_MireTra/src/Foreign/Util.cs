using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

using System.Drawing.Printing;
using Microsoft.Win32;

using System.Security.AccessControl;
using System.Security.Principal;


namespace MireTra.Foreign
{
    /// <summary>
    /// Utility Class
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Returns the string value inside an enum type
        /// Some names do not have the same dislay name, therefor this function is needed
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static String enumValueNameToString(Enum e) {
            // Gives the declared member name, which may differ from any display text; for a value
            // with no matching member it gives null.
            return Enum.GetName(e.GetType(), e);
        }

        /// <summary>
        /// Convert from a string to an enum type which contains that string
        /// </summary>
        /// <param name="eString"></param>
        /// <param name="eType"></param>
        /// <returns></returns>
        public static Enum stringValueToEnum(String eString, Type eType) {
            // Matching ignores case; an unknown name throws rather than returning a default.
            Enum result = (Enum) Enum.Parse(eType, eString, true);
            return result;
        }

        /// <summary>
        /// Get the text content of a (.txt) file
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="iLineCount"></param>
        /// <returns></returns>
        public static String getTextContent(String sPath, int iLineCount = -1)
        {
            String sContent = "";
            using (StreamReader sr = new StreamReader(sPath, Encoding.UTF8))
            {
                try
                {
                    String sLine = "";
                    while (iLineCount-- != 0 && (sLine = sr.ReadLine()) != null) {
                        sContent += sLine + "\r\n";
                    }
                    // Drops the final line break added after the last line, so "a" and "b" read as
                    // "a\r\nb".
                    if (sContent.Length >= 2) sContent = sContent.Substring(0, sContent.Length - 2);
                }
                finally
                {
                    sr.Close();
                }
            }
            return sContent;
        }

        /// <summary>
        /// Get all the available <see cref="PaperSize"/> from the printer name
        /// </summary>
        /// <param name="sPrinterName"></param>
        /// <returns></returns>
        public static PaperSize[] getAllPaperSizes(String sPrinterName)
        {
            foreach (String sPrinter in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                if (sPrinterName == sPrinter)
                {
                    PrinterSettings printerSettings = new PrinterSettings();
                    printerSettings.PrinterName = sPrinter;

                    // The list capacity comes from the paper source count while it is filled from
                    // paper sizes; this affects only the initial allocation.
                    List<PaperSize> paperSources = new List<PaperSize>(printerSettings.PaperSources.Count);
                    foreach (PaperSize paperSource in printerSettings.PaperSizes)
                    {
                        paperSources.Add(paperSource);
                    }
                    return paperSources.ToArray();
                }
            }
            return new PaperSize[0];
        }

        /// <summary>
        /// Returns a sorted copy, ascending by height when bHeight is true and by width otherwise;
        /// the input array is left unchanged.
        /// </summary>
        private static PaperSize[] sortPaperSizeBy(PaperSize[] ps, bool bHeight)
        {
            List<PaperSize> lPS = new List<PaperSize>(ps);
            //Compares the Paper Sizes by Height
            lPS.Sort(delegate(PaperSize p1, PaperSize p2) { if (bHeight) {
                int ph = p1.Height;
                return ph.CompareTo(p2.Height); } return p1.Width.CompareTo(p2.Width); } );
            return lPS.ToArray();
        }

        /// <summary>
        /// Gets the first <see cref="PaperSize"/> that is able to accomadate the width and height
        /// <param name="bUseLargestSize"> Keep <c>False</c> if it is preferred to resize the image to fit the page</param>
        /// </summary>
        /// <returns></returns>
        public static PaperSize getPaperSizeToFit(String sPrinterName, int iWidth, int iHeight, Boolean bUseLargestSize = false)
        {
            // The custom size keeps the caller's orientation because it is built before width and
            // height are swapped.
            PaperSize pCustom = new PaperSize("Custom", iWidth, iHeight);

            int iTemp;
            // Puts the longer side in iHeight so that, for example, 1200x800 is tested as 800 wide
            // and 1200 tall.
            if (iWidth > iHeight)
            {
                iTemp = iWidth;
                iWidth = iHeight;
                iHeight = iTemp;
            }
            PaperSize[] ps = sortPaperSizeBy(getAllPaperSizes(sPrinterName), true);
            int i = 0;
            for (i = 0; i < ps.Length; i++)
            {
                if (iHeight <= ps[i].Height)
                {
                    // A fit at the smallest paper returns the custom size unless a paper size is
                    // wanted; then the smallest paper is returned.
                    if (i > 0) return ps[i];
                    else return bUseLargestSize ? ps[0] : pCustom;
                }
            }
            // After the loop i equals the array length, so ps[i-1] is the tallest paper; the
            // length check avoids index -1 when the printer has no sizes.
            if (bUseLargestSize && ps.Length > 0) return ps[i-1];
            return pCustom;
        }

        /// <summary>
        /// Creates all the required directories to save a file at the destination
        /// </summary>
        /// <param name="sPath"></param>
        public static void createSubDirectoryInPath(String sPath) {
            // Takes the directory part, so the argument must be a file path; a folder path must
            // end in a separator to be created itself.
            String sDirec = Path.GetDirectoryName(sPath);
            DirectoryInfo toCreate = new DirectoryInfo(sDirec + "\\");
            if (!toCreate.Exists) toCreate.Create();
        }

        /// <summary>
        /// Make the string path system save by replacing the invalid characters
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String makeFileSystemSafe(String s) {
            foreach (char c in Path.GetInvalidPathChars()) s = s.Replace(c, '_');
            // Colons are replaced as well, so this cannot be applied to a full path with a drive
            // letter without breaking it.
            return s.Replace(':', '_');
        }

        /// <summary>
        /// Get the file size from a path
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static long getMemSize(String sPath) {
            FileInfo f = new FileInfo(sPath);
            if (f.Exists)
                return f.Length;
            // A missing file reports zero, the same as an empty file.
            return 0;
        }

        /// <summary>
        /// Convert string to Base64 (For Email)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String toBase64(String s)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(s.ToString());
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Convert from Base64 (For Email)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String fromBase64(String s)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Creates a unique file name based on the given one, does not actually create it
        /// </summary>
        /// <param name="sNewExtention">Optional replacement for the extention</param>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static String getUniqueName(String sPath, String sNewExtention = "")
        {
            // Counting starts at 1 and is padded to three digits, so "a.txt" becomes "a001.txt",
            // then "a002.txt"; past 999 the suffix grows to four digits.
            int iCount = 1;
            String sPathOriginal = sPath;
            // The original path is returned unchanged if it does not exist, even when a new
            // extension is given.
            while (File.Exists(sPath))
            {
                string folder = Path.GetDirectoryName(sPathOriginal);
                string filename = Path.GetFileNameWithoutExtension(sPathOriginal);
                String extension = sNewExtention;
                if (extension == "") extension = Path.GetExtension(sPathOriginal);
                else if (!extension.StartsWith(".")) extension = "." + extension;
                sPath = folder + "\\" + filename + iCount.ToString("D3") + extension; 
                iCount++;
            }
            return sPath;
        }

        /// <summary>
        /// Move a file from one path to another
        /// </summary>
        /// <param name="sFrom"></param>
        /// <param name="sTo"></param>
        /// <param name="bOverwrite"></param>
        /// <returns></returns>
        public static Boolean moveFile(String sFrom, String sTo, Boolean bOverwrite) {
            FileInfo f = new FileInfo(sFrom);
            bool bSuccess = false;
            if (f.Exists) {
                try
                {
                    // Clears read-only and similar attributes so the move is not refused.
                    f.Attributes = FileAttributes.Normal;
                    // With overwrite, the target is deleted first because MoveTo fails when the
                    // destination exists.
                    if (!bOverwrite) sTo = getUniqueName(sTo); //If this is true overwrite erases it, therefore we do not need to correct it now
                    else deleteFile(sTo);
                    f.MoveTo(sTo);
                    bSuccess = true;
                }
                catch {}
            }
            return bSuccess;
        }

        /// <summary>
        /// Deletes the file from the path
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static Boolean deleteFile(String sPath) {
            FileInfo f = new FileInfo(sPath);
            Boolean bSuccess = false;
            if (f.Exists){
                try
                {
                    // Read-only files cannot be deleted until their attributes are reset.
                    f.Attributes = FileAttributes.Normal;
                    f.Delete();
                    bSuccess = true;
                }
                catch { }
            }
            return bSuccess;
        }
    }
}

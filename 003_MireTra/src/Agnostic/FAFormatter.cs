using MireTra.Agnostic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace MireTra.Agnostic
{
    /// <summary>
    /// Stateless string helpers, except for the increment counter further down, which every caller
    /// in the process shares and advances.
    /// </summary>
    public class FAFormatter
    {
        /// <summary>
        /// Reverses the characters of a string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String Reverse(String s)
        {
            // Works on UTF-16 code units, so a surrogate pair is reversed along with everything
            // else. Null input throws.
            char[] arr = s.ToCharArray();
            Array.Reverse(arr);
            return new String(arr);
        }

        /// <summary>
        /// Removed evil characters that will prevent XML from writing
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String sanitiseString(string s)
        {
            // Null becomes an empty string so callers can write the result straight into XML.
            if (s == null)
            {
                return "";
            }
            String sS = "";
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // Characters XmlConvert rejects, such as most control characters and any surrogate
                // half, are dropped rather than replaced. Characters outside the BMP are therefore
                // dropped too.
                if (XmlConvert.IsXmlChar(c))
                {
                    sS = sS + c;
                }
            }
            return sS;
        }

        /// <summary>
        /// Finds the "meat" of an exception message which isn't the 
        /// nearly useless "Input string was not in a correct format."
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static String extractLineCharException(System.Exception ex, String[] sArray)
        {
            int idxOf = -1;
            String sT = ex.Message.ToLower();
            // Drops the last character of the message, which is expected to be the closing full
            // stop.
            sT = sT.Substring(0, sT.Length - 1);
            if ((idxOf = sT.IndexOf(", position")) > -1)
            {
                // ", position" is 10 characters long. The text after it is parsed as the position
                // number, and TryParse allows the leading space.
                String sSubX = sT.Substring(idxOf + 10);
                if (!Int32.TryParse(sSubX, out idxOf))
                {
                    idxOf = -1;
                }
                else
                {
                    sT = sT.Substring(0, sT.IndexOf(", position"));
                }
            }
            // If "line" is absent, IndexOf leaves idxOf at -1 and the result is empty.
            if ((idxOf = sT.ToLower().IndexOf("line")) > -1)
            {
                // Skips "line" and the space after it. The rest must parse as a whole integer, or
                // the result is empty.
                String sSubX = sT.Substring(idxOf + 5);
                if (!Int32.TryParse(sSubX, out idxOf))
                {
                    idxOf = -1;
                }
            }

            // More than likely then - idxOf is now the line number
            String sArrayLine = "";
            if (idxOf > 0 && sArray.Length > 0)
            {
                try
                {
                    sArrayLine = sArray[idxOf - 1];
                }
                catch
                {
                    try
                    {
                        sArrayLine = sanitiseString(sArray[idxOf - 1]);
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }

            return sArrayLine;
        }

        private static String[] sRegExSpecialCharacters = new String[] { @"\", @"*", @":", @"?", "|" };
        /// <summary>
        /// An absolutely terrible way to check
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool isUsingRegEx(String s)
        {
            if (s == null || s.Length == 0)
            {
                return false;
            }

            int iCount = 0;
            // Each character counts once however often it appears. "a*b?" gives 2 and returns
            // true; "a**b" gives 1 and returns false.
            foreach (String sX in FAFormatter.sRegExSpecialCharacters)
            {
                if (s.Contains(sX))
                {
                    iCount++;
                }
            }

            return iCount >= 2;
        }


        /// <summary>
        /// Replaces invalid chaqracters in a potential file path and replaces ':' also
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String makeFileSystemSafe(String s)
        {
            // Path.GetInvalidPathChars doesn't include ':', hence the extra replace on the way
            // out. Null input throws.
            char[] invalidPathChars = Path.GetInvalidPathChars();
            foreach (char cX in invalidPathChars)
            {
                s = s.Replace(cX, '_');
            }
            return s.Replace(':', '_');
        }

        /// <summary>
        /// Process-wide counter shared by every caller of incrementNumberAtEndOfString.
        /// resetIncrementNumber sets it back to 1.
        /// </summary>
        private static int iGlobalCount = 1;
 
        /// <summary>
        /// Resets the increment number
        /// </summary>
        public static void resetIncrementNumber()
        {
            FAFormatter.iGlobalCount = 1;
        }


        /// <summary>
        /// I require a reliable way to cycle through increment numbers
        /// while being reliably callable
        /// </summary>
        /// <param name="sOriginalName"></param>
        /// <param name="iCountFrom"></param>
        /// <returns></returns>
        public static String incrementNumberAtEndOfString(String sOriginalName, params int[] iCountFrom)
        {
            // Passing exactly one start value restarts the count there. Two or more values are
            // ignored.
            if (iCountFrom != null && iCountFrom.Length==1)
            {
                FAFormatter.iGlobalCount = iCountFrom[0];
            }
            // D3 pads to at least three digits: a count of 7 gives "name_007" and 1000 gives
            // "name_1000". The counter advances after formatting.
            return String.Format("{0}_{1:D3}", sOriginalName, FAFormatter.iGlobalCount++);
        }
   

        /// <summary>
        /// Split a string into pieces by another string
        /// </summary>
        /// <param name="sToSplit"></param>
        /// <param name="sSplitBy"></param>
        /// <param name="bPreserveSplitByInArray"></param>
        /// <returns></returns>
        public static String[] stringSplit(String sToSplit, String sSplitBy, bool bPreserveSplitByInArray=false)
        {
            // For null, empty, or no separator present, returns a one-element array holding the
            // input unchanged.
            if (sToSplit == null || sToSplit == "" || (!sToSplit.Contains(sSplitBy)))
            {
                return new String[]{sToSplit};
            }
            List<String> strs = new List<string>();
            int i = 0;
            int iSplitLen = sSplitBy.Length;
            while ((i = sToSplit.IndexOf(sSplitBy)) > -1)
            {
                string sAdd ="";

                // At index 0 the piece is the separator itself. It is always cut off the front but
                // kept only when bPreserveSplitByInArray is set. "a,,b" split on "," gives
                // ["a","b"], or ["a",",",",","b"] when preserving.
                if (i == 0)
                {
                    sAdd = sToSplit.Substring(i, iSplitLen);
                }
                else
                {
                    sAdd = sToSplit.Substring(0, i);
                }

                if (sAdd != "")
                {
                    if ((i == 0 && bPreserveSplitByInArray != false) || i > 0) 
                    {
                        strs.Add(sAdd);
                    }

                    if (sToSplit.Length > sAdd.Length)
                    {
                        sToSplit = sToSplit.Substring(sAdd.Length);
                    }
                    else
                    {
                        sToSplit = "";
                    }
                }
            }

            if (sToSplit != "")
            {
                strs.Add(sToSplit);
            }
            return strs.ToArray();
        }

        /// <summary>
        /// Counts the number of times a string is in another string
        /// </summary>
        /// <param name="sComplete"></param>
        /// <param name="sInstance"></param>
        /// <returns></returns>
        public static int countInstancesOfStringInString(string sComplete, string sInstance)
        {
            int iFound = 0;
            int idndx = 0;
            try
            {
                // Searching restarts one character after each hit, so overlapping matches count:
                // "aaa" holds "aa" twice. Any exception, such as from a null argument, yields 0.
                while ((idndx = sComplete.IndexOf(sInstance, idndx))
                       != -1)
                {
                    idndx++;
                    iFound++;
                }
            }
            catch
            {
                iFound = 0;
            }
            return iFound;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace MireTra.Agnostic
{
    /// <summary>
    /// Conversion methods between different data types and also methods
    /// for manipulating .Net data types
    /// </summary>
    public class FATypeConversionFunctions
    {
        /// <summary>
        /// Parallel arrays: the token at index i is replaced by the replacement at the same index.
        /// Both are filled lazily on first use.
        /// </summary>
        private static String[] sSpecialCharacters;
        private static String[] sSpecialReplacements;

        private static void populateSpecialCharacter()
        {
            if (FATypeConversionFunctions.sSpecialCharacters == null)
            {
                FATypeConversionFunctions.sSpecialCharacters = new String[] { "~~FS~~" };
                FATypeConversionFunctions.sSpecialReplacements = new String[] { "\\" };
            }
        }

        public static String[] getSpecialCharacters()
        {
            FATypeConversionFunctions.populateSpecialCharacter();
            return FATypeConversionFunctions.sSpecialCharacters;
        }

        /// <summary>
        /// An out-of-range index returns an empty string instead of throwing.
        /// </summary>
        public static String getSpecialReplacement(int i)
        {
            FATypeConversionFunctions.populateSpecialCharacter();
            if (i < FATypeConversionFunctions.sSpecialReplacements.Length && i > -1)
            {
                return FATypeConversionFunctions.sSpecialReplacements[i];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Swaps every placeholder token for its real character, so "a~~FS~~b" becomes "a\b". Null
        /// input throws.
        /// </summary>
        public static String replaceSpecialCharacters(String s)
        {
            int i = 0;
            foreach (String sX in FATypeConversionFunctions.getSpecialCharacters())
            {
                if (s.Contains(sX) || s == sX)
                {
                    s = s.Replace(sX, FATypeConversionFunctions.sSpecialReplacements[i]);
                }
                i++;
            }

            return s;
        }

        public static int getMinEnumValue(Type e)
        {
            // Returns -1 when the probe finds no defined value.
            int[] arrV = FATypeConversionFunctions.getAllEnumValues(e);
            if (arrV.Length > 0)
            {
                return arrV[0];
            }
            else
            {
                return -1;
            }
        }
        public static int getMaxEnumValue(Type e)
        {
            int[] arrV = FATypeConversionFunctions.getAllEnumValues(e);
            if (arrV.Length > 0)
            {
                return arrV[arrV.Length - 1];
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Probes integers upward from -1 and stops after three undefined values in a row.
        /// Results come out ascending, which getMinEnumValue and getMaxEnumValue
        /// rely on. Enum.IsDefined with an int argument throws for enums whose underlying type
        /// isn't int.
        /// </summary>
        public static int[] getAllEnumValues(Type e)
        {
            List<int> iList = new List<int>();
            int iVal = -1;
            int iCount = 0;
            while (iCount < 3)
            {
                if (Enum.IsDefined(e, iVal))
                {
                    iList.Add(iVal);
                    iCount = 0;
                }
                else
                {
                    iCount++;
                }
                iVal++;
            }

            return iList.ToArray();
        }

        /// <summary>
        /// Uses the same probing and stopping rule as getAllEnumValues and returns names in
        /// ascending value order.
        /// </summary>
        public static String[] getAllEnumNames(Type e)
        {
            List<String> iList = new List<string>();
            int iVal = -1;
            int iCount = 0;
            while (iCount < 3)
            {
                if (Enum.IsDefined(e, iVal))
                {
                    iList.Add(Enum.GetName(e, iVal));
                    iCount = 0;
                }
                else
                {
                    iCount++;
                }
                iVal++;
            }

            return iList.ToArray();
        }

        /// <summary>
        /// Description of convertIntArrayToStringArr
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static String[] convertIntArrayToStringArray(int[] a)
        {
            return Array.ConvertAll<int, String>(a, new Converter<int, String>(intToString));
        }

        private static String intToString(int v)
        {
            return v.ToString();
        }

        /// <summary>
        /// Returns member names, not numbers.
        /// </summary>
        public static String[] getAllEnumValues(Enum en)
        {
            return getAllEnumNames(en.GetType());
        }

        /// <summary>
        /// Encodes with Encoding.Default, the system ANSI code page, so characters outside it do
        /// not round-trip. The caller owns the stream and disposes it.
        /// </summary>
        public static Stream stringToStream(String s)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.Default.GetBytes(s));
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        /// <summary>
        /// Uses the same encoding as stringToStream.
        /// </summary>
        public static Stream stringToStreamASCII(String s)
        {
            System.IO.MemoryStream stringStream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(s));
            stringStream.Seek(0, System.IO.SeekOrigin.Begin);
            return stringStream;
        }

        public static bool typesMatch(Type a, Type b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }

            // Compares by full name only, so same-named types from different assemblies count as a
            // match.
            return a.FullName == b.FullName;
        }

        /// <summary>
        /// Returns true if the string is one of:
        /// + the word "TRUE"
        /// + the word "T"
        /// + the word "YES"
        /// + the word "Y"
        /// + the number "1"
        /// and makes sure the comparison is case agnostic; returns the default only for null
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool stringToBool(String s, bool bDefault)
        {
            // Only null falls back to bDefault. Any other unrecognised text returns false, so
            // "maybe" with bDefault true gives false.
            if (s != null)
            {
                s = s.ToLower().Trim();
                bDefault = s == "true" || s == "t" || s == "yes" || s == "y" || s == "1";
            }
            return bDefault;
        }

        /// <summary>
        /// Returns false if the string is not a value which converts to true
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool stringToBool(String s)
        {
            return stringToBool(s, false);
        }

        public static String boolToString(bool b)
        {
            return b.ToString();
        }

        /// <summary>
        /// Method to return the symbolic name (e.g DiagUtilType.CABLE) of an Enum value
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static String enumValueNameToString(Enum e)
        {
            // Returns null for a value with no named member, such as a combined flags value.
            return Enum.GetName(e.GetType(), e);
        }

        /// <summary>
        /// Given a type and a String representation of a member name
        /// returns the matching enum value, ignoring case
        /// </summary>
        /// <param name="eString"></param>
        /// <param name="eType"></param>
        /// <returns></returns>
        public static Enum stringValueToEnum(String eString, Type eType)
        {
            // Enum.Parse also accepts numeric text and comma-separated names, and throws
            // ArgumentException for unknown names.
            Enum eNum = (Enum)Enum.Parse(eType, eString, true);

            return eNum;
        }
    }
}

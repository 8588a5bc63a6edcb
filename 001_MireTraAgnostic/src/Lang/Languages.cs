/*
 * Looks up text from resource tables by key and offers casing and space-removal variants over the
 * same lookup. Every variant funnels into getTextUnformattted, which reads the ENG table whatever
 * dictionary name is passed. When no text is found it returns the key itself. The overloads that
 * take a language first store it in the static sLanguage, so they change what later
 * single-argument calls pass along.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Misc;
using MireTra.Agnostic.Security.Lang;
using System;
using System.Linq;
using System.Resources;

namespace MireTra.Agnostic.Lang
{
    public class Languages
    {
        /// <summary>
        /// Shared by all callers; set as a side effect of getText(language, key), getTextLower and
        /// getTextUpper.
        /// </summary>
        static string sLanguage = "";
   
        public static void setLanguage(string sl) {
            sLanguage = sl;
        }

        /// <summary>
        /// Checks the LANG table, while text is read from ENG, so a key can exist here without
        /// having ENG text.
        /// </summary>
        public static bool parameterExists(string sParam) {
            if (LANG.ResourceManager.GetString(sParam) != null)
                return true;
            else
                return false;
        }

        public static string getText(string sLanguage, string sLanguageParam) {
            setLanguage(sLanguage);
            return getText(sLanguageParam);
        }

        public static string getTextUnformattted(string sLanguageDict, string sLanguageParam)
        {
            string str = "";

            // Both branches do nothing; the lookup below runs the same way for any dictionary
            // name.
            switch (sLanguageDict)
            {
                case "ENG":
                    break;
                default:
                    break;
            }

            str = ENG.ResourceManager.GetString(sLanguageParam); 

            // A missing or empty entry yields the key, so callers never get null or an empty
            // string back.
            if (str == null || str == "")
                return sLanguageParam;
            else
                return str;
        }

        /// <summary>
        /// The first argument goes to the single-argument getText, so it is used as the resource
        /// key; the remaining strings fill its {0}, {1} placeholders.
        /// </summary>
        public static string getTextFormatted(string sLanguage, params string[] sLanguageParam) {
            if (sLanguageParam.Length == 0)
                return Languages.getText(sLanguage);
            else
                return string.Format(Languages.getText(sLanguage), sLanguageParam);
        }

        #region Overload
        public static string getText(string sLanguageParam) {
            return getTextUnformattted(sLanguage, sLanguageParam);
        }

        #region No Space
        /// <summary>
        /// Capitalises the first letter of each space-separated word and joins them, so "file id"
        /// becomes "FileId"; empty pieces from doubled spaces add nothing.
        /// </summary>
        public static string getTextNoSpace(string sLanguageParam) {
            string[] sA = Languages.getText(sLanguageParam).Split(" ".ToArray());
            string sT = "";
            for (int i = 0; i < sA.Length; i++)
            {
                if (sA[i].Length > 0)
                    sT += sA[i].Substring(0, 1).ToUpper() + sA[i].Substring(1);
                else
                    sT += sA[i];
            }
            return sT;
        }
        #endregion

        #region Capitalized
        /// <summary>
        /// Uppercases only the first character using invariant rules, unlike the culture-sensitive
        /// ToUpper in the no-space variants.
        /// </summary>
        public static string getTextCapitalised(string sLanguageParam) {
            sLanguageParam = Languages.getText(sLanguageParam);
            if (sLanguageParam.Length > 0)
            {
                sLanguageParam = sLanguageParam.Substring(0, 1).ToUpperInvariant() + sLanguageParam.Substring(1);
            }
            return sLanguageParam;
        }
        #endregion

        #region Lowercase
        public static string getTextLower(string sLanguage, string sLanguageParam) {
            return getText(sLanguage, sLanguageParam).ToLower();
        }

        public static string getTextLower(string sLanguageParam) {
            // Passes "" as the language, which also resets the shared sLanguage to empty.
            return getTextLower("", sLanguageParam);
        }

        #region No Space
        /// <summary>
        /// Produces camel case: the whole text is lowercased, the first word is kept as is and
        /// later words are capitalised, so "File ID" becomes "fileId". FAID builds its XML element
        /// names this way.
        /// </summary>
        public static string getTextLowerNoSpace(string sLanguageParam) {
            string[] sA = Languages.getText(sLanguageParam).ToLower().Split(" ".ToArray());
            string sT = sA[0];
            for (int i = 1; i < sA.Length; i++)
            {
                if (sA[i].Length > 0)
                    sT += sA[i].Substring(0, 1).ToUpper() + sA[i].Substring(1);
                else
                    sT += sA[i];
            }
            return sT;
        }
        #endregion
        #endregion

        #region Uppercase
        public static string getTextUpper(string sLanguage, string sLanguageParam) {
            return getText(sLanguage, sLanguageParam).ToUpper();
        }

        public static string getTextUpper(string sLanguageParam) {
            return getTextUpper("", sLanguageParam);
        }
        #endregion

        #endregion
    }
}

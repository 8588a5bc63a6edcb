/*
 * Looks up display strings in resource tables and returns them as they are, with format arguments
 * filled in, or with their case changed. A static language code selects the table in
 * getTextUnformattted. Every code, known or not, reaches the ENG table there, and a missing or
 * empty entry returns the key itself. The code is set by setLanguage or by any overload that takes
 * a language. Each getter goes through getText and then reshapes the result. A language passed to
 * one call therefore stays set for later single-argument calls.
 */
using System;
using System.Linq;
using System.Text;

namespace MireTra.Agnostic.Lang
{
    public class Languages
    {
        /// <summary>
        /// Shared by every caller and every thread. It holds the last value passed to setLanguage.
        /// </summary>
        static String sLanguage = "";

        public static void setLanguage(String sl)
        {
            sLanguage = sl;
        }

        public static bool parameterExists(String sParam)
        {
            // Checks the LANG table. getText reads the ENG table, so a key can exist here and
            // still fall back to itself in getText.
            return LANG.ResourceManager.GetString(sParam) != null;
        }

        public static String getText(String sLanguage, String sLanguageParam)
        {
            setLanguage(sLanguage);
            return getText(sLanguageParam);
        }

        public static String getTextUnformattted(String sLanguageDict, String sLanguageParam)
        {
            String sRet = "";
            switch (sLanguageDict)
            {
                case "ENG":
                default:
                    sRet = ENG.ResourceManager.GetString(sLanguageParam);
                    break;
            }

			// An absent or empty entry returns the key unchanged, so a caller always gets a
			// non-null string to show.
			if (sRet == null || sRet == "") {
				return sLanguageParam;
			}
			return sRet;
        }

        public static String getTextFormatted(String sLanguage, params String[] sLanguageParam)
        {
            // The first argument is the resource key, not a language code. With no arguments
            // string.Format is skipped, so braces in the text are left as they are.
            if (sLanguageParam.Length == 0)
            {
                return getText(sLanguage);
            }
            return string.Format(getText(sLanguage), sLanguageParam);
        }

        public static String getText(String sLanguageParam)
        {
            return getTextUnformattted(sLanguage, sLanguageParam);
        }

        public static String getTextNoSpace(String sLanguageParam)
        {
            // Title-cases each space-separated piece and joins them. For example "hello  big
            // world" gives "HelloBigWorld". The empty piece from the double space adds nothing.
            String[] aWords = getText(sLanguageParam).Split(" ".ToArray());
            String sRet = "";
            for (int i = 0; i < aWords.Length; i++)
            {
                if (aWords[i].Length > 0)
                {
                    sRet = sRet + aWords[i].Substring(0,1).ToUpper() + aWords[i].Substring(1);
                } else {
                    sRet += aWords[i];
                }
            }
            return sRet;
        }

        public static String getTextCapitalised(String sLanguageParam)
        {
            sLanguageParam = getText(sLanguageParam);
            if (sLanguageParam.Length > 0)
            {
                // Only the first character changes, using invariant-culture rules. The rest of the
                // text keeps its case.
                sLanguageParam = sLanguageParam.Substring(0, 1).ToUpperInvariant() + sLanguageParam.Substring(1);
            }
            
            return sLanguageParam;
        }

        public static String getTextLower(String sLanguage, String sLanguageParam)
        {
            return getText(sLanguage, sLanguageParam).ToLower();
        }

        public static String getTextLower(String sLanguageParam)
        {
            // Passing "" also resets the shared language to "" for later calls.
            return getTextLower("", sLanguageParam);
        }

        public static String getTextLowerNoSpace(String sLanguageParam)
        {
            // Camel-cases the text. For example "Hello Big World" becomes "hello big world", then
            // "helloBigWorld". The first word stays lower case.
            String[] aWords = getText(sLanguageParam).ToLower().Split(" ".ToArray());
            String sRet = aWords[0];
            for (int i = 1; i < aWords.Length; i++)
            {
                if (aWords[i].Length > 0)
                {
                    sRet = sRet + aWords[i].Substring(0,1).ToUpper() + aWords[i].Substring(1);
                }
                else
                {
                    sRet += aWords[i];
                }
            }
            return sRet;
        }

        public static String getTextUpper(String sLanguage, String sLanguageParam)
        {
            return getText(sLanguage, sLanguageParam).ToUpper();
        }

        public static String getTextUpper(String sLanguageParam)
        {
            return getTextUpper("", sLanguageParam);
        }

    }
}

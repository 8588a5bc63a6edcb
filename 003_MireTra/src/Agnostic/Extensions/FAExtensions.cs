using System;
using System.Security;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Security;

namespace MireTra.Agnostic.Extensions
{
    /// <summary>
    /// Extension forms of the static string, file and security functions.
    /// </summary>
    public static class FAExtensions
    {
        /// <summary>
        /// Each member only forwards to the static function of the same name, so null, empty or
        /// malformed input behaves exactly as it does in that function.
        /// </summary>
        public static string SecureStringToString(this SecureString s) { return FASecurityFunctions.SecureStringToString(s); }
        public static SecureString charArrayToSecureString(this char[] c) { return FASecurityFunctions.charArrayToSecureString(c); }
        public static string stringToSHA256String_Unicode(this string s) { return FASecurityFunctions.stringToSHA256String_Unicode(s); }
        public static string stringToMD5(this string s) { return FASecurityFunctions.stringToMD5(s); }
        public static string fromBase64(this string s) { return FASecurityFunctions.fromBase64(s); }
        /// <summary>
        /// The string and SecureString password overloads both exist so that callers holding either
        /// form of the password can encrypt without converting it.
        /// </summary>
        public static string encryptStringWithPassword(this string unencrypted, string sPassword) { return FASecurityFunctions.encryptStringWithPassword(unencrypted, sPassword); }
        public static string encryptStringWithPassword(this string unencrypted, SecureString sPassword) { return FASecurityFunctions.encryptStringWithPassword(unencrypted, sPassword); }
        public static string decryptStringWithPassword(this string encrypted, string sPassword) { return FASecurityFunctions.decryptStringWithPassword(encrypted, sPassword); }
        public static string decryptStringWithPassword(this string encrypted, SecureString sPassword) { return FASecurityFunctions.decryptStringWithPassword(encrypted, sPassword); }
        /// <summary>
        /// The receiver is the file path, not the content: path.setTextContent(text) writes text to
        /// the file at path.
        /// </summary>
        public static string getTextContent(this string sPath) { return FAFileFunctions.getTextContent(sPath); }
        public static void setTextContent(this string sPath, string sContent) { FAFileFunctions.setTextContent(sPath, sContent); }
        public static bool deleteFile(this string sPath) { return FAFileFunctions.deleteFile(sPath); }
    }
}

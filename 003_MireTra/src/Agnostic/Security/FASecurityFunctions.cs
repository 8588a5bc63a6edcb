using System;
using System.Linq;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// This class is reponsible for simple secure encryption and decryption (with ability for secure string handling), checksum and other "security" related functionality.
    /// </summary>
    public class FASecurityFunctions
    {
        //Used for creating semi random string hashes.
        static string sChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 !£$%^&()_+=-`¬|/><,.;'#:@~[]{}";

        /// <summary>
        /// Convert a character array to a secure string.
        /// </summary>
        /// <param name="c">Character array to convert.</param>
        /// <returns>Input character array as a SecureString array.</returns>
        public static SecureString charArrayToSecureString(char[] c)
        {
            SecureString s = new SecureString();
            // A null array throws here. The returned SecureString is left writable, and the caller
            // owns it and should dispose it.
            foreach (char i in c) s.AppendChar(i);
            return s;
        }
        /// <summary>
        /// Convert a SecureString to an unsecured (raw) string.
        /// </summary>
        /// <param name="s">String to convert from.</param>
        /// <returns>Raw string.</returns>
        public static string SecureStringToString(SecureString s)
        {
            IntPtr iRet = IntPtr.Zero;
            // The return value is copied into a managed string before the finally block zeroes and
            // frees the unmanaged buffer, so only that buffer is wiped; the returned string stays
            // in memory as plain text.
            try { iRet = Marshal.SecureStringToGlobalAllocUnicode(s);return Marshal.PtrToStringUni(iRet); }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(iRet); }
        }
        /// <summary>
        /// Generate a value (seed) from the character string. This value can then be used anywhere else where a semi-random seed value is needed.
        /// </summary>
        /// <param name="s">String to generate a seed int from (out of each character convert to an int value and combine them together).</param>
        /// <returns>Integer seed value</returns>
        public static int generateSeedFromStrings(string s)
        {
            // Starting at -1 means an empty string yields -1, which getSemiRandomHash treats as
            // "no seed" and so falls back to a clock-seeded generator.
            int i = -1;
            foreach (char c in s.ToCharArray())
            {
                // The sum ignores character order, so "AB" and "BA" both give -1 + 65 + 66 = 130;
                // very long input can wrap past int.MaxValue into a negative value.
                i += Convert.ToInt32(c);
            }
            return i;
        }
        /// <summary>
        /// Returns a (semi) random string of the specified dimensions.
        /// </summary>
        /// <param name="iLength">Length of string to create.</param>
        /// <returns>Semi random string.</returns>
        public static string getSemiRandomHash(int iLength,int iSeed = -1)
        {
            Random r;
            // Only zero or positive seeds are used, and the same seed and length give the same
            // string; any negative seed takes the clock-seeded path instead.
            if (iSeed > -1)
                r = new Random(iSeed);
            else
                r = new Random();
            char[] c = new char[iLength];

            for (int i = 0; i < c.Length; i++)
            {
                // Any character of sChars can be chosen, including space and punctuation. A length
                // of 0 returns an empty string, and a negative length throws when the array is
                // created.
                c[i] = sChars[r.Next(sChars.Length)];
            }

            return new string(c);
        }
        /// <summary>
        /// Returns a (semi) random string of the specified dimensions.
        /// </summary>
        /// <param name="iLength">Length of string to create.</param>
        /// <returns>Semi random string.</returns>
        public static string getSemiRandomAlpha(int iLength)
        {
            // Generators created within the same clock tick share a seed, so back-to-back calls
            // can return identical strings.
            Random r = new Random();
            char[] c = new char[iLength];

            for (int i = 0;i < c.Length;i++)
            {
                // Only indices 0 to 55 are drawn, which covers the 26 upper-case letters, the 26
                // lower-case letters and the digits 0 to 3; no other digits, spaces or symbols
                // appear.
                c[i] = sChars[r.Next(56 /*Only 56 parts of the string will be accepted*/)];
            }

            return new string(c);
        }
        /// <summary>
        /// Converts an input string to an MD5 Encrypted string.
        /// </summary>
        /// <param name="s">Original string that will be encrypted to MD5 string.</param>
        /// <returns>New MD5 string.</returns>
        public static string stringToMD5(string s)
        {
            // encode that string into a sequence of bytes
            byte[] buffer = Encoding.UTF8.GetBytes(s);

            // hash the sequence of bytes
            using (System.Security.Cryptography.MD5 cryptoTransformSHA1 = System.Security.Cryptography.MD5.Create())
            {
                // The MD5 digest is 16 bytes, so the result is 32 lower-case hex characters.
                buffer = cryptoTransformSHA1.ComputeHash(buffer);
            }
            //buffer now contains the hashed value
            return byteArrayToString(buffer);
        }
        /// <summary>
        /// Take a string and then convert it into a SHA256 encrypted string (using UTF8).
        /// </summary>
        /// <param name="s">String to encrypt.</param>
        /// <returns>SHA256 encrypted string of supplied string.</returns>
        public static string stringToSHA256String_UTF8(string s)
        {
            // encode that string into a sequence of bytes
            byte[] buffer = Encoding.UTF8.GetBytes(s);

            // hash the sequence of bytes
            using (System.Security.Cryptography.SHA256 cryptoTransformSHA1 = System.Security.Cryptography.SHA256.Create())
            {
                // The SHA-256 digest is 32 bytes, giving 64 lower-case hex characters.
                buffer = cryptoTransformSHA1.ComputeHash(buffer);
            }
            //buffer now contains the hashed value
            return byteArrayToString(buffer);
        }
        /// <summary>
        /// Take a string and then convert it into a SHA256 encrypted string (using Unicode).
        /// </summary>
        /// <param name="s">String to encrypt.</param>
        /// <returns>SHA256 encrypted string of supplied string.</returns>
        public static string stringToSHA256String_Unicode(string s)
        {
            // encode that string into a sequence of bytes
            byte[] buffer = Encoding.Unicode.GetBytes(s);

            // hash the sequence of bytes
            using (System.Security.Cryptography.SHA256 cryptoTransformSHA1 = System.Security.Cryptography.SHA256.Create())
            {
                // The input is hashed as UTF-16 little-endian, so "A" hashes the bytes 41 00
                // rather than 41, and the result differs from the UTF-8 variant for the same text.
                buffer = cryptoTransformSHA1.ComputeHash(buffer);
            }
            //buffer now contains the hashed value
            return byteArrayToString(buffer);
        }
        /// <summary>
        /// Take a string and then convert it into a SHA256 encrypted string as an array of bytes.(using Unicode).
        /// </summary>
        /// <param name="s">String to encrypt.</param>
        /// <returns>SHA256 encrypted string of supplied string.</returns>
        public static char[] stringToSHA256Array_Unicode(string s)
        {
            // encode that string into a sequence of bytes
            byte[] buffer = Encoding.Unicode.GetBytes(s);

            // hash the sequence of bytes
            using (System.Security.Cryptography.SHA256 cryptoTransformSHA1 = System.Security.Cryptography.SHA256.Create())
            {
                // This holds the same 64 hex characters as the Unicode string variant, returned as
                // a char array.
                buffer = cryptoTransformSHA1.ComputeHash(buffer);
            }
            //buffer now contains the hashed value
            return byteArrayToString(buffer).ToCharArray();
        }

        /// <summary>
        /// Is responsible for converting a byte array to a string sequence.
        /// </summary>
        /// <param name="b">Byte Array to convert to a string.</param>
        /// <returns>String created from the Byte array.</returns>
        private static string byteArrayToString(byte[] b)
        {
            // Each byte becomes two lower-case hex digits, for example 0x0A becomes "0a", so the
            // output is twice the byte count in length.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < b.Length; i++)
                sb.Append(b[i].ToString("x2"));// convert to hex string
            return sb.ToString();
        }
        //////////////////////// BASE 64 TO STRING
        /// <summary>
        /// Converts a normal string into a Base64 encoded string.
        /// </summary>
        /// <param name="s">String to Convert</param>
        /// <returns>Base64 encoded string</returns>
        public static string toBase64(string s)
        {
            // A null input throws here rather than encoding to an empty string.
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(s.ToString());
            return Convert.ToBase64String(utf8Bytes);
        }

        /// <summary>
        /// Converts a Base64 encoded string into a normal un-encoded string.
        /// </summary>
        /// <param name="s">Base64 Encoded String</param>
        /// <returns>Plain (non Base64 encoded) string</returns>
        public static string fromBase64(string s)
        {
            // Input that is not valid Base64 throws FormatException, and decoded bytes that are
            // not valid UTF-8 come back as replacement characters.
            byte[] utf8Bytes = Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(utf8Bytes);
        }
        //////////////////////// END OF BASE64 TO STRING
        /// <summary>
        /// Encrypt a string with a specified password.
        /// </summary>
        /// <param name="unencrypted">Unencrypted string.</param>
        /// <param name="sPassword">Password to use.</param>
        /// <returns>Encrypted string.</returns>
        public static string encryptStringWithPassword(string unencrypted, string sPassword) { return AESHMAC.SimpleEncryptWithPassword(unencrypted, sPassword, null); }
        /// <summary>
        /// Encrypt a string with a specified password.
        /// </summary>
        /// <param name="unencrypted">Unencrypted string.</param>
        /// <param name="sPassword">Password to use.</param>
        /// <returns>Encrypted string.</returns>
        public static string encryptStringWithPassword(string unencrypted, SecureString sPassword) { return AESHMAC.SimpleEncryptWithPassword(unencrypted, SecureStringToString(sPassword), null); }
        /// <summary>
        /// Encrypt a string with a specified password.
        /// </summary>
        /// <param name="unencrypted">Unencrypted string.</param>
        /// <param name="sPassword">Password to use.</param>
        /// <returns>Encrypted string.</returns>
        public static string encryptStringWithPassword(SecureString unencrypted, SecureString sPassword) { return AESHMAC.SimpleEncryptWithPassword(SecureStringToString(unencrypted), SecureStringToString(sPassword), null); }

        /// <summary>
        /// Dncrypt a string with a specified password.
        /// </summary>
        /// <param name="encrypted">Encrypted string.</param>
        /// <param name="sPassword">Password to use.</param>
        /// <returns>Unencrypted string.</returns>
        public static string decryptStringWithPassword(string encrypted, string sPassword) { return AESHMAC.SimpleDecryptWithPassword(encrypted, sPassword, 0); }
        /// <summary>
        /// Dncrypt a string with a specified password.
        /// </summary>
        /// <param name="encrypted">Encrypted string.</param>
        /// <param name="sPassword">Password to use.</param>
        /// <returns>Unencrypted string.</returns>
        public static string decryptStringWithPassword(string encrypted, SecureString sPassword) { return AESHMAC.SimpleDecryptWithPassword(encrypted, SecureStringToString(sPassword), 0); }

    }
}

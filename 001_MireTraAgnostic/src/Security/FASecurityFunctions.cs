/*
 * Converts between char arrays, SecureString and plain strings, builds random strings from a fixed
 * character set, hashes text to lowercase hex, and wraps Base64 and password-based encryption. The
 * random generators draw four bytes per character from a cryptographic generator and reduce them
 * to an index into sChars. The hash methods share one hex formatter. The SecureString overloads of
 * encryption and decryption copy their arguments into ordinary strings before passing them to
 * AESHMAC.
 */
using System.Security;
using System.Text;
using System.Security.Cryptography;
using System;

namespace MireTra.Agnostic.Security
{
    public class FASecurityFunctions
    {

        /// <summary>
        /// Appends each char in order, so an empty array yields an empty SecureString; the result
        /// is not disposed here, so the caller owns it.
        /// </summary>
        public static SecureString charArrayToSecureString(char[] c)
        {
            SecureString s = new SecureString();

            foreach (char oChar in c)
                s.AppendChar(oChar);

            return s;
        }

        /// <summary>
        /// Copies the secret into unmanaged UTF-16 memory and builds a managed string from it; the
        /// finally block zeroes and frees that buffer even when the copy throws.
        /// </summary>
        public static string SecureStringToString(SecureString s)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(s);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        /// <summary>
        /// Holds the 52 ASCII letters first, then the digits, a space and punctuation;
        /// getSemiRandomAlpha relies on this order.
        /// </summary>
        private static string sChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 !£$%^&()_+=-`¬|/><,.;'#:@~[]{}";

        /// <summary>
        /// Reads four random bytes as an unsigned 32-bit number and keeps its remainder by iMax, so
        /// the result lies in 0 to iMax-1; iMax must be positive.
        /// </summary>
        private static int getRandomIndex(RandomNumberGenerator rng, int iMax)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            return (int)(value % (uint)iMax);
        }

        /// <summary>
        /// Picks every character from the whole of sChars; length 0 gives an empty string, and a
        /// negative length throws when the array is allocated.
        /// </summary>
        public static string getSemiRandomHash(int iLength)
        {
            using (RandomNumberGenerator rng = new RNGCryptoServiceProvider())
            {
                char[] c = new char[iLength];

                for (int i = 0; i < c.Length; i++)
                {
                    c[i] = sChars[getRandomIndex(rng, sChars.Length)];
                }

                return new String(c);
            }
        }

        public static string getSemiRandomAlpha(int iLength)
        {
            using (RandomNumberGenerator rng = new RNGCryptoServiceProvider())
            {
                char[] c = new char[iLength];

                for (int i = 0; i < c.Length; i++)
                {
                    // The limit 56 covers only the first 56 characters of sChars, which are the 52
                    // letters plus the digits 0 to 3.
                    c[i] = sChars[getRandomIndex(rng, 56)];
                }

                return new String(c);
            }
        }

        public static string stringToMD5(string s)
        {
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(s);
            using (var md5 = MD5.Create())
            {
                byteArray = md5.ComputeHash(byteArray);
            }
            // The 16-byte MD5 digest becomes 32 hex characters.
            return byteArrayToString(byteArray);
        }

        public static string stringToSHA256String_Unicode(string s)
        {
            // Unicode here means UTF-16 little-endian, so the digest differs from one computed
            // over the same text encoded as UTF-8.
            byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(s);
            using (SHA256 iSHA256 = SHA256.Create())
            {
                byteArray = iSHA256.ComputeHash(byteArray);
            }
            return byteArrayToString(byteArray);
        }

		public static char[] stringToSHA256Array_Unicode(string s)
		{
			byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(s);
            using (SHA256 iSHA256 = SHA256.Create())
            {
                byteArray = iSHA256.ComputeHash(byteArray);
			}
            return byteArrayToString(byteArray).ToCharArray();
		}

        /// <summary>
        /// Writes each byte as two lowercase hex digits, for example 0x0A becomes "0a", so the
        /// output is twice the input length; a 32-byte SHA-256 digest gives 64 characters.
        /// </summary>
        private static string byteArrayToString(Byte[] b){
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < b.Length; i++){
                sb.Append(b[i].ToString("x2"));

            }
            return sb.ToString();
        }

        public static string toBase64(string s)
        {
            Byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(s.ToString());
            return System.Convert.ToBase64String(byteArray);
        }

        /// <summary>
        /// Throws FormatException when the input isn't valid Base64, and decodes the bytes as UTF-8
        /// to mirror toBase64.
        /// </summary>
        public static string fromBase64(string s)
        {
            Byte[] byteArray = System.Convert.FromBase64String(s);
            return System.Text.Encoding.UTF8.GetString(byteArray);
        }

        public static string encryptStringWithPassword(string unencrypted, string sPassword)
        {
            return AESHMAC.SimpleEncryptWithPassword(unencrypted, sPassword, null);
        }

        /// <summary>
        /// The password leaves SecureString protection as an ordinary managed string for the
        /// duration of the call.
        /// </summary>
        public static string encryptStringWithPassword(string unencrypted, SecureString sPassword)
        {
            return AESHMAC.SimpleEncryptWithPassword(unencrypted, SecureStringToString(sPassword), null);
        }

        public static string encryptStringWithPassword(SecureString unencrypted, SecureString sPassword)
        {
            return AESHMAC.SimpleEncryptWithPassword(SecureStringToString(unencrypted), SecureStringToString(sPassword), null);
        }

        public static string decryptStringWithPassword(string encrypted, string sPassword)
        {
            return AESHMAC.SimpleDecryptWithPassword(encrypted, sPassword, 0);
        }

        public static string decryptStringWithPassword(string encrypted, SecureString sPassword)
        {
            return AESHMAC.SimpleDecryptWithPassword(encrypted, SecureStringToString(sPassword), 0);
        }
    }
}

/*
 * Decrypts data made with matching Rijndael settings. The instance methods derive the cipher from
 * a key string and the shared salt through FARijndaelBase, and the static methods run the
 * decryption on a prepared RijndaelManaged. Decryption succeeds only when salt, key size, block
 * size, iterations and key all equal those used to encrypt.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security;

using MireTra.Agnostic.Licensing;
using MireTra.Agnostic.Error;

namespace MireTra.Agnostic.Security
{
    public class FADecrypt : FARijndaelBase
    {
        public FADecrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000) : base(sSalt, keySize, blockSize, iterations) { }

        /// <summary>
        /// The key and IV come from aes. Writing through a decrypting CryptoStream and closing it
        /// processes the final block and strips padding, and a wrong key typically throws
        /// CryptographicException there.
        /// </summary>
        public static byte[] decrypt(byte[] aToDecrypt, byte[] aKey, RijndaelManaged aes)
        {
            byte[] aRetVal = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(aToDecrypt, 0, aToDecrypt.Length);
                    cryptoStream.Close();
                }
                aRetVal = memoryStream.ToArray();
            }
            return aRetVal;
        }

        public static string decryptToString(string sToDecrypt, string sKey, RijndaelManaged aes)
        {
            // The input must be Base64, and the decrypted bytes are read back as UTF-8.
            byte[] aToDecrypt = Convert.FromBase64String(sToDecrypt);
            byte[] aKey = Encoding.UTF8.GetBytes(sKey);
            aKey = SHA256.Create().ComputeHash(aKey);
            byte[] aRetVal = decrypt(aToDecrypt, aKey, aes);
            return Encoding.UTF8.GetString(aRetVal);
        }

        /// <summary>
        /// Decrypts a string with a seperate key (not the one setup when instantiated).
        /// </summary>
        /// <param name="sToDecrypt">The string to decrypt.</param>
        /// <param name="sKey">The key(s) to be used for the decryption of the string (used in hashing to create a viable hash length).</param>
        /// <returns>A decrypted string.</returns>
        public string decrypt(string sToDecrypt, string sKey)
        {
            byte[] aKey = Encoding.UTF8.GetBytes(sKey);

            // The UTF-8 bytes of sKey are the password for the derivation in getRijndael.
            return decryptToString(sToDecrypt, sKey, getRijndael(aKey));
        }

        public SecureString decrypt(string sToDecrypt, SecureString sKey)
        {
            byte[] aKey = Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));
            byte[] aDecrypt = Convert.FromBase64String(sToDecrypt);
            byte[] aRetVal = decrypt(aDecrypt, aKey, getRijndael(aKey));

            SecureString sRetVal = new SecureString();
            // Plaintext characters are copied into the SecureString one at a time.
            char[] aChars = Encoding.UTF8.GetChars(aRetVal);
            for (int i = 0; i < aChars.Length; i++)
                sRetVal.AppendChar(aChars[i]);

            return sRetVal;
        }
    }
}

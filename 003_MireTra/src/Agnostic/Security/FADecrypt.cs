using System;
using System.Security;
using System.Security.Cryptography;
using System.IO;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// Decrypts what FAEncrypt produces. The salt, iterations, key size and block size must match
    /// the encrypting instance, or the derived key and IV will differ.
    /// </summary>
    public class FADecrypt : FARijndaelBase
    {
        public FADecrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000)
            : base(sSalt, keySize, blockSize, iterations)
        {
        }

        /// <summary>
        /// This is the actual work horse of the Rijndael Class.
        /// </summary>
        public static byte[] decrypt(byte[] aToDecrypt, byte[] aKey, RijndaelManaged aes)
        {
            byte[] encrypted;

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(aToDecrypt, 0, aToDecrypt.Length);
                    // Closing finishes the last block and strips the padding. A wrong key or salt
                    // usually surfaces here as a CryptographicException.
                    cs.Close();
                }
                // ToArray still works after the CryptoStream has closed the MemoryStream.
                encrypted = ms.ToArray();
            }

            return encrypted;
        }


        /// <summary>
        /// This is the actual work horse which holds the decrypt functionality for all the other decrypts.
        /// </summary>
        public static string decryptToString(string sToDecrypt, string sKey, RijndaelManaged aes)
        {
            // Input must be Base64 as produced by encryptFromString; anything else throws
            // FormatException.
            byte[] unreadablebytes = System.Convert.FromBase64String(sToDecrypt);
            byte[] byteKey = System.Text.Encoding.UTF8.GetBytes(sKey);

            byteKey = SHA256.Create().ComputeHash(byteKey);     //before we decrypt the data, we need to take the key and turn it into a SHA256 has to "normalize" the key size

            byte[] decrypted = FADecrypt.decrypt(unreadablebytes, byteKey, aes);
            return System.Text.Encoding.UTF8.GetString(decrypted);
        }

        /// <summary>
        /// Decrypt String
        /// </summary>
        public string decrypt(string sToDecrypt, string sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(sKey);
            return FADecrypt.decryptToString(sToDecrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Decrypt String
        /// </summary>
        public SecureString decrypt(string sToDecrypt, SecureString sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));
            byte[] sToDecryptBytes = Convert.FromBase64String(sToDecrypt);
            byte[] decrypted = FADecrypt.decrypt(sToDecryptBytes, aKey, getRijndael(aKey));
            char[] decryptedChars = System.Text.Encoding.UTF8.GetChars(decrypted);
            SecureString finalReturn = new SecureString();

            // The SecureString is filled one char at a time, and AppendChar throws past 65536
            // chars.
            for (int i = 0; i < decryptedChars.Length; i++)
            {
                finalReturn.AppendChar(decryptedChars[i]);
            }

            return finalReturn;
        }

    }
}

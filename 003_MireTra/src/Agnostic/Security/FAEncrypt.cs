using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// The output carries no IV because getRijndael derives it from the key and salt, so the same
    /// text, key and salt always give the same ciphertext.
    /// </summary>
    public class FAEncrypt : FARijndaelBase
    {

        public FAEncrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000)
            : base(sSalt, keySize, blockSize, iterations)
        {

        }

        /// <summary>
        /// Encrypt Byte array to byte Array
        /// </summary>
        public byte[] encrypt(byte[] aToEncrypt, byte[] aKey)
        {
            return encrypt(aToEncrypt, aKey, getRijndael(aKey));
        }

        /// <summary>
        /// Use this only with strings, this will be used to encrypt that string.
        /// </summary>
        public string encrypt(string sToEncrypt, string sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(sKey);
            return encryptFromString(sToEncrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Use this only with SecureStrings, this will be used to encrypt that string.
        /// </summary>
        public string encrypt(SecureString sToEncrypt, SecureString sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));
            // Both overloads derive from the UTF-8 bytes of the key text, so the result decrypts
            // with either the string or the SecureString decrypt.
            return encryptFromString(FASecurityFunctions.SecureStringToString(sToEncrypt), FASecurityFunctions.SecureStringToString(sKey), getRijndael(aKey));
        }

        /// <summary>
        /// This is the actual work horse of the Rijndael Class.
        /// </summary>
        public static byte[] encrypt(byte[] aToEncrypt, byte[] aKey, RijndaelManaged aes)
        {
            byte[] encrypted;

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(aToEncrypt, 0, aToEncrypt.Length);
                    // Close must come before ToArray because it writes the final padded block.
                    // With 16-byte blocks, 20 bytes become 32, 16 bytes become 32, and empty input
                    // still yields one block.
                    cs.Close();
                }
                encrypted = ms.ToArray();
            }

            return encrypted;
        }


        /// <summary>
        /// This is the actual work horse which holds the encrypt functionality for all the other encrypts.
        /// </summary>
        public static string encryptFromString(string sToEncrypt, string sKey, RijndaelManaged aes)
        {
            byte[] stringToEncrypt = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
            byte[] byteKey = System.Text.Encoding.UTF8.GetBytes(sKey);

            byteKey = SHA256.Create().ComputeHash(byteKey);     //before we encrypt the data, we need to take the key and turn it into a SHA256 has to "normalize" the key size

            byte[] encrypted = encrypt(stringToEncrypt, byteKey, aes);
            // Base64 of 32 bytes is 44 chars. This is the format that decryptToString and
            // decrypt(string, SecureString) read back.
            return Convert.ToBase64String(encrypted);
        }
    }
}

using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using MireTra.Agnostic.Security;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// Pairs FAEncrypt and FADecrypt under one salt and settings. Text encrypted by one instance
    /// decrypts on any instance built with the same salt, iterations, key size and block size.
    /// </summary>
    public class FAEncryptAndDecrypt : FARijndaelBase
    {
        //NOTE TO USER - THE SECURE STRING MUST BE THE SAME ON THE ENCRYPT SYSTEM AS THE DECRYPT SYSTEM OR IT WILL NOT WORK.

        /// <summary>
        /// FAEncryptAndDecrypt Class constructor
        /// </summary>
        public FAEncryptAndDecrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000)
            : base(sSalt, keySize, blockSize, iterations)
        {
        }

        /// <summary>
        /// Encrypt Byte array to byte Array
        /// </summary>
        public byte[] encrypt(byte[] aToEncrypt, byte[] aKey)
        {
            // Returns raw ciphertext, not Base64. Pass it back only to decrypt(byte[], byte[])
            // with the same key.
            return FAEncrypt.encrypt(aToEncrypt, aKey, getRijndael(aKey));
        }

        /// <summary>
        /// Use this only with strings, this will be used to encrypt that string.
        /// </summary>
        public string encrypt(string sToEncrypt, string sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(sKey);
            return FAEncrypt.encryptFromString(sToEncrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Use this only with SecureStrings, this will be used to encrypt that string.
        /// </summary>
        public string encrypt(SecureString sToEncrypt, SecureString sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey)); 
            // The output is Base64 and reads back with either string-input decrypt overload given
            // the same key text.
            return FAEncrypt.encryptFromString(FASecurityFunctions.SecureStringToString(sToEncrypt), FASecurityFunctions.SecureStringToString(sKey), getRijndael(aKey));
        }

        /// <summary>
        /// Decrypt a byte Array into a byte Array
        /// </summary>
        /// <param name="aToDecrypt">Raw Bytes</param>
        /// <param name="aKey">Our Key</param>
        public byte[] decrypt(byte[] aToDecrypt, byte[] aKey)
        {
            return FADecrypt.decrypt(aToDecrypt, aKey, getRijndael(aKey));
        }

        /// <summary>
        /// Decrypt method specifics for strings.
        /// </summary>
        /// <param name="sToDecrypt">String to decrypt</param>
        /// <returns>Decrypted string</returns>
        public string decrypt(string sToDecrypt, string sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(sKey);
            // The UTF-8 decode assumes the plaintext was a string encrypted by encryptFromString.
            return FADecrypt.decryptToString(sToDecrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Decrypt method specifics for Secure Strings.  NOTE: a key needs to be provided for this to work (or at least you would want to I suppose)!
        /// </summary>
        /// <param name="sToDecrypt">String to decrypt</param>
        /// <returns>Decrypted Secure String</returns>
        public SecureString decrypt(string sToDecrypt, SecureString sKey)
        {
            byte[] aKey = System.Text.Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));
            byte[] sToDecryptBytes = Convert.FromBase64String(sToDecrypt);
            // Each call builds a new Rijndael through getRijndael, so every decrypt pays the full
            // key derivation for the configured iterations.
            byte[] decrypted = FADecrypt.decrypt(sToDecryptBytes, aKey, getRijndael(aKey));
            char[] decryptedChars = System.Text.Encoding.UTF8.GetChars(decrypted);
            SecureString finalReturn = new SecureString();

            // AppendChar throws once the SecureString would pass 65536 chars.
            for (int i = 0; i < decryptedChars.Length; i++)
            {
                finalReturn.AppendChar(decryptedChars[i]);
            }

            return finalReturn;
        }
    }
}

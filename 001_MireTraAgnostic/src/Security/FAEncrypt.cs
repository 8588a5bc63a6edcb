using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security;
using MireTra.Agnostic.Licensing;
using System;
using MireTra.Agnostic.Error;

namespace MireTra.Agnostic.Security
{
    //inherit because we need the private variables and getters values in there
    public class FAEncrypt : FARijndaelBase
    {
        /// <summary>
        /// Both sides must use the same salt, key size, block size and iterations, or decryption
        /// fails.
        /// </summary>
        public FAEncrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000) : base(sSalt, keySize, blockSize, iterations) { }

        /// <summary>
        /// Encrypts a buffer of given bytes (as compared to a string).
        /// </summary>
        /// <param name="aToEncrypt">Byte buffer to encrypt.</param>
        /// <param name="aKey">Key to encrypt with.</param>
        /// <returns></returns>
        public byte[] encrypt(byte[] aToEncrypt, byte[] aKey)
        {
            // Builds a fresh cipher and reruns key derivation on every call.
            return encrypt(aToEncrypt, aKey, getRijndael(aKey));
        }

        /// <summary>
        /// Encrypts a string with a seperate key (not the one setup when instantiated).
        /// </summary>
        /// <param name="sToEncrypt">The string to encrypt.</param>
        /// <param name="sKey">The key(s) to be used for the encryption of the string (used in hashing to create a viable hash length).</param>
        /// <returns>An a64 encoded encrypted string, ready for decryption.</returns>
        public string encrypt(string sToEncrypt, string sKey)
        {
            byte[] aKey = Encoding.UTF8.GetBytes(sKey);

            return encryptFromString(sToEncrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Encrypts a SecureString with a seperate SecureString key (not the one used for instantiation).
        /// </summary>
        /// <param name="sToEncrypt">SecureString of the string to encrypt.</param>
        /// <param name="sKey">SecureString of the password.</param>
        /// <returns></returns>
        public string encrypt(SecureString sToEncrypt, SecureString sKey)
        {
            // The key is the SecureString text as UTF-8 bytes. Both the data and the key are
            // copied into ordinary strings while encrypting.
            byte[] aKey = Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));

            return encryptFromString(FASecurityFunctions.SecureStringToString(sToEncrypt), FASecurityFunctions.SecureStringToString(sKey), getRijndael(aKey));
        }

        /// <summary>
        /// Padding defaults to PKCS7, so the output is the input rounded up to a full block. For
        /// example, at block size 128, 20 bytes give 32, and 16 bytes also give 32.
        /// </summary>
        public static byte[] encrypt(byte[] aToEncrypt, byte[] aKey, RijndaelManaged aes)
        {
            byte[] encrypted = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(aToEncrypt, 0, aToEncrypt.Length);
                    // Close writes the final padded block before ToArray reads the stream.
                    cryptoStream.Close();
                }
                encrypted = memoryStream.ToArray();
            }
            return encrypted;
        }

        public static string encryptFromString(string sToEncrypt, string sKey, RijndaelManaged aes)
        {
            byte[] aToEncrypt = Encoding.UTF8.GetBytes(sToEncrypt);
            byte[] aKey = Encoding.UTF8.GetBytes(sKey);
            aKey = SHA256.Create().ComputeHash(aKey); // hash the key
            byte[] encrypted = encrypt(aToEncrypt, aKey, aes);
            // Base64 output; e.g. 32 bytes become 44 characters.
            return Convert.ToBase64String(encrypted);
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security;

using MireTra.Agnostic.Licensing;

using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Error;

//this is an agnostic class
//uses no windows specific calls to an OS functions.

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// AES256 Encryption and decryption class, this class uses shared salts to decrypt or encrypt data.  The passphrase is also
    /// derived with the shared salt to make a key.
    /// </summary>
    public class FAEncryptAndDecrypt : FARijndaelBase
    {
        /// <summary>
        /// Constructs a new instance of the FAEncryptAndDecrypt class - only required if the shared salt used in encryption is different from the anything already setup, otherwise available from FASecurity
        /// functions for encryptStringWithPassword and decryptStringWithPassword.
        /// </summary>
        /// <param name="sSalt">SecureString - shared salt to salt with and finally salt with (after using it to crypto the crypto).</param>
        public FAEncryptAndDecrypt(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000) : base(sSalt, keySize, blockSize, iterations) { }

        /// <summary>
        /// Encrypts a buffer of given bytes (as compared to a string).
        /// </summary>
        /// <param name="aToEncrypt">Byte buffer to encrypt.</param>
        /// <param name="aKey">Key to encrypt with.</param>
        /// <returns></returns>
        public byte[] encrypt(byte[] aToEncrypt, byte[] aKey)
        {
            // Every call builds a new RijndaelManaged and reruns the iterations, so repeated calls
            // pay the derivation cost each time.
            return FAEncrypt.encrypt(aToEncrypt, aKey, getRijndael(aKey));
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

            // Output matches FAEncrypt.encrypt(string, string) for the same salt, sizes and
            // iterations.
            return FAEncrypt.encryptFromString(sToEncrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Encrypts a SecureString with a seperate SecureString key (not the one used for instantiation).
        /// </summary>
        /// <param name="sToEncrypt">SecureString of the string to encrypt.</param>
        /// <param name="sKey">SecureString of the password.</param>
        /// <returns></returns>
        public string encrypt(SecureString sToEncrypt, SecureString sKey)
        {
            // The SecureString key and data are copied into ordinary strings while encrypting.
            byte[] aKey = Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));

            return FAEncrypt.encryptFromString(FASecurityFunctions.SecureStringToString(sToEncrypt), FASecurityFunctions.SecureStringToString(sKey), getRijndael(aKey));
        }

        /// <summary>
        /// Decrypts a buffer of given bytes (as apparent to a string).
        /// </summary>
        /// <param name="aToDecrypt">Byte buffer to decrypt.</param>
        /// <param name="aKey">Key to decrypt with.</param>
        public byte[] decrypt(byte[] aToDecrypt, byte[] aKey)
        {
            // The key bytes and shared salt must match those used to encrypt. Otherwise closing
            // the stream throws on bad padding.
            return FADecrypt.decrypt(aToDecrypt, aKey, getRijndael(aKey));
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

            // Input must be Base64 produced by the matching string encrypt.
            return FADecrypt.decryptToString(sToDecrypt, sKey, getRijndael(aKey));
        }

        /// <summary>
        /// Returns the plaintext as a SecureString built one character at a time from UTF-8
        /// decoding.
        /// </summary>
        public SecureString decrypt(string sToDecrypt, SecureString sKey)
        {
            byte[] aKey = Encoding.UTF8.GetBytes(FASecurityFunctions.SecureStringToString(sKey));
            byte[] aDecrypt = Convert.FromBase64String(sToDecrypt);
            byte[] aRetVal = FADecrypt.decrypt(aDecrypt, aKey, getRijndael(aKey));

            SecureString sRetVal = new SecureString();
            char[] aChars = Encoding.UTF8.GetChars(aRetVal);
            for (int i = 0; i < aChars.Length; i++)
                sRetVal.AppendChar(aChars[i]);

            return sRetVal;
        }
    }
}

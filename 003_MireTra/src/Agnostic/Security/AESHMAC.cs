using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// Authenticated string encryption: AES-256-CBC, then HMAC-SHA256 over everything before the tag.
    /// Keys come from the password through PBKDF2, each with its own random salt.
    /// Message layout: [non-secret payload][crypt salt][auth salt][IV][cipher text][tag], as Base64.
    /// </summary>
    public static class AESHMAC
    {
        /// <summary>
        /// Salts of 8 bytes, 32-byte keys for AES-256 and HMAC, a 16-byte block and IV, and a
        /// 32-byte SHA-256 tag. Changing any of these, or the iteration count, makes messages
        /// written before the change unreadable.
        /// </summary>
        private const int iSaltBytes = 8;
        private const int iKeyBytes = 32;
        private const int iBlockBytes = 16;
        private const int iTagBytes = 32;
        private const int iIterations = 10000;

        /// <summary>
        /// Encrypts a string with a password. Returns null for empty text.
        /// </summary>
        public static string SimpleEncryptWithPassword(string secretMessage, string password, byte[] nonSecretPayload = null)
        {
            if (string.IsNullOrEmpty(secretMessage)) return null;
            byte[] payload = nonSecretPayload ?? new byte[0];
            byte[] cryptSalt = randomBytes(iSaltBytes);
            // Two salts give two independent keys from the one password, one for encryption and
            // one for authentication.
            byte[] authSalt = randomBytes(iSaltBytes);
            byte[] iv;
            byte[] cipher;

            using (Aes aes = Aes.Create())
            {
                aes.KeySize = iKeyBytes * 8;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = deriveKey(password, cryptSalt);
                aes.GenerateIV();
                iv = aes.IV;
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(secretMessage);
                    cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                }
            }

            using (MemoryStream ms = new MemoryStream())
            {
                foreach (byte[] part in new[] { payload, cryptSalt, authSalt, iv, cipher })
                    ms.Write(part, 0, part.Length);
                // The tag covers the payload, both salts and the IV as well as the cipher text, so
                // a change to any of them fails the check.
                byte[] body = ms.ToArray();
                using (HMACSHA256 hmac = new HMACSHA256(deriveKey(password, authSalt)))
                {
                    byte[] tag = hmac.ComputeHash(body);
                    ms.Write(tag, 0, tag.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Decrypts what SimpleEncryptWithPassword made with the same password. Returns null when
        /// the text was altered, the password is wrong, or the text is not such a message.
        /// </summary>
        public static string SimpleDecryptWithPassword(string encryptedMessage, string password, int nonSecretPayloadLength = 0)
        {
            // The payload length is not stored in the message, so nonSecretPayloadLength must
            // equal the length given on encryption.
            if (string.IsNullOrWhiteSpace(encryptedMessage)) return null;
            byte[] all;
            try { all = Convert.FromBase64String(encryptedMessage); }
            catch (FormatException) { return null; }

            // With no payload the head is 0 + 16 + 16 = 32 bytes. Since PKCS7 always yields at
            // least one 16-byte block, the shortest valid message is 32 + 16 + 32 = 80 bytes.
            int iHead = nonSecretPayloadLength + 2 * iSaltBytes + iBlockBytes;
            if (all.Length < iHead + iBlockBytes + iTagBytes) return null;

            byte[] cryptSalt = slice(all, nonSecretPayloadLength, iSaltBytes);
            byte[] authSalt = slice(all, nonSecretPayloadLength + iSaltBytes, iSaltBytes);
            byte[] iv = slice(all, nonSecretPayloadLength + 2 * iSaltBytes, iBlockBytes);
            byte[] tag = slice(all, all.Length - iTagBytes, iTagBytes);

            // The tag is checked before any decryption, so altered text never reaches the padding
            // check.
            using (HMACSHA256 hmac = new HMACSHA256(deriveKey(password, authSalt)))
            {
                byte[] expected = hmac.ComputeHash(all, 0, all.Length - iTagBytes);
                int diff = 0;
                // Every byte is compared before deciding, so the time taken does not depend on
                // where the first difference lies.
                for (int i = 0; i < iTagBytes; i++) diff |= expected[i] ^ tag[i];
                if (diff != 0) return null;
            }

            using (Aes aes = Aes.Create())
            {
                aes.KeySize = iKeyBytes * 8;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = deriveKey(password, cryptSalt);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    try
                    {
                        // The cipher text runs from the end of the head to the start of the tag.
                        byte[] plain = dec.TransformFinalBlock(all, iHead, all.Length - iHead - iTagBytes);
                        return Encoding.UTF8.GetString(plain);
                    }
                    catch (CryptographicException) { return null; }
                }
            }
        }

        private static byte[] deriveKey(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, iIterations))
                return kdf.GetBytes(iKeyBytes);
        }

        private static byte[] randomBytes(int iCount)
        {
            byte[] b = new byte[iCount];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return b;
        }

        private static byte[] slice(byte[] b, int iStart, int iCount)
        {
            byte[] r = new byte[iCount];
            Buffer.BlockCopy(b, iStart, r, 0, iCount);
            return r;
        }
    }
}

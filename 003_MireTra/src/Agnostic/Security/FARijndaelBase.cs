using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using System;
using System.Security.Cryptography;

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// Holds the salt and sizes that getRijndael feeds into PBKDF2. Changing any of them after
    /// encrypting stops earlier ciphertext from decrypting under the new settings.
    /// </summary>
    public class FARijndaelBase
    {
        private byte[] aSharedSalt = null;
        private int iIterations = 1000;
        private int iKeySize = 256;
        private int iBlockSize = 128;

        /// <summary>
        /// Initialize the FARijndaelBase Class
        /// </summary>
        public FARijndaelBase(System.Security.SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000)
        {
            // The salt is stored as UTF-16 bytes, two per char. Rfc2898DeriveBytes rejects salts
            // under 8 bytes, so the salt string needs at least 4 chars.
            setSharedSalt(FASecurityFunctions.SecureStringToString(sSalt));
            // Iterations below 1 make Rfc2898DeriveBytes throw on the first getRijndael call.
            setIterations(iterations);

            // let's check to make sure the user is playing fair with the key size. Key sizes are 128 to 256 and divisible by 32
            if (keySize < 128 || (keySize % 32) != 0 || keySize > 256)
            {
                throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_key_size), Languages.getText(LANG.func_msg_key_size_limitations));
            }

            setKeySize(keySize);

            // let's check to make sure the user is playing fair with the block size. They have to be 128 or above and divisible by 32
            if (blockSize < 128 || (blockSize % 32) != 0 || blockSize > 256)
            {
                throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_block_size), Languages.getText(LANG.func_msg_block_size_limitations));
            }

            setBlockSize(blockSize);
        }

        /// <summary>
        /// Takes a string and converts it to a byte array, then sets that as the shared salt for the encryption
        /// </summary>
        /// <param name="s">String which is the "Super Salty if you will"</param>
        public void setSharedSalt(String s)
        {
            // Unicode here is UTF-16LE, so "abcd" gives 8 bytes. Keys are encoded as UTF-8, so the
            // same text used as salt and as key yields different bytes.
            aSharedSalt = System.Text.Encoding.Unicode.GetBytes(s.ToCharArray());
        }

        /// <summary>
        /// Takes a character array and sets that as the shared salt for the encryption
        /// </summary>
        /// <param name="c">Character array full of salt</param>
        public void setSharedSalt(char[] c)
        {
            aSharedSalt = System.Text.Encoding.Unicode.GetBytes(c);
        }

        /// <summary>
        /// Takes a byte array and sets that as the shared salt for the encryption
        /// </summary>
        /// <param name="b">Byte array, the safest of salts</param>
        public void setSharedSalt(byte[] b)
        {
            // The array is kept by reference, so later changes to it change the salt used in
            // derivation.
            aSharedSalt = b;
        }

        /// <summary>
        /// Retrieve the shared Salt
        /// </summary>
        protected byte[] getSharedSalt()
        {
            return aSharedSalt;
        }

        /// <summary>
        /// Set the shared iterations to run through to ensure no one accidently gains access
        /// </summary>
        protected void setIterations(int i)
        {
            iIterations = i;
        }

        /// <summary>
        /// Retrieve the Iterations that are to be run.
        /// </summary>
        protected int getIterations()
        {
            return iIterations;
        }

        /// <summary>
        /// Retrieve the key size to be used
        /// </summary>
        protected int getKeySize()
        {
            return iKeySize;
        }

        /// <summary>
        /// Retrieve the Block Size to be used.
        /// </summary>
        protected int getBlockSize()
        {
            return iBlockSize;
        }

        /// <summary>
        /// Set the key size to use.  Key size is used in addition to the iterations, and IV to create the base key that is used to encrypt and decrypt with.  Decryption will fail if the wrong this is not right.
        /// </summary>
        protected void setKeySize(int i)
        {
            iKeySize = i;
        }

        /// <summary>
        /// Set the Block Size to use.  Block size is to be divisible by 32 and at least 128 preferably.
        /// </summary>
        /// <param name="i">I will note you may have to change your key size to allow for a higher block size.</param>
        protected void setBlockSize(int i)
        {
            iBlockSize = i;
        }

        /// <summary>
        /// Create and return a RijndaelManaged Object.  we can not have this class create the object as we use generic static
        /// methods at the lowest levels.  This is one of the factory methodsn used here...
        /// </summary> 
        /// <returns>RijndaelManaged Object</returns>
        protected RijndaelManaged getRijndael(Byte[] aKey)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = iKeySize;
            aes.BlockSize = iBlockSize;

            // A new Rfc2898DeriveBytes per call restarts the byte stream, so the same key, salt
            // and iterations always give the same key and IV.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(aKey, getSharedSalt(), getIterations());
            // The key is read before the IV from one stream, and swapping the reads changes both.
            // With a 256-bit key and 128-bit block, bytes 0–31 form the key and 32–47 the IV.
            aes.Key = key.GetBytes(aes.KeySize / 8);
            aes.IV = key.GetBytes(aes.BlockSize / 8);
            // CBC runs with the default PKCS7 padding, which is why ciphertext length is always a
            // multiple of the block size.
            aes.Mode = CipherMode.CBC;

            return aes;
        }
    }
}

/*
 * Holds the shared salt and cipher sizes and builds a CBC-mode RijndaelManaged whose key and IV
 * are both derived from a caller's key bytes. Subclasses call getRijndael for each operation, so
 * encryption and decryption agree only when both are built with the same salt, sizes and
 * iterations.
 */
using System.Text;
using System.Security;
using System.Security.Cryptography;

using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Security
{
    public class FARijndaelBase
    {
        private byte[] aSharedSalt = null;
        private int iIterations = 1000;
        private int iKeySize = 256;
        private int iBlockSize = 128;

        public FARijndaelBase(SecureString sSalt, int keySize = 256, int blockSize = 128, int iterations = 1000)
        {
            setSharedSalt(FASecurityFunctions.SecureStringToString(sSalt));
            setIterations(iterations);
            //default to 256 key size, 128 block size CBC, 1000 iterations

            if (keySize < 128 || ((blockSize % 32) != 0) || keySize > 256)
                throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_key_size), Languages.getText(LANG.func_msg_key_size_limitations));
            else
                setKeySize(keySize);

            // The accepted block sizes are 128, 160, 192, 224 and 256 bits.
            if (blockSize < 128 || ((blockSize % 32) != 0) || blockSize > 256)
                throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_block_size), Languages.getText(LANG.func_msg_block_size_limitations));
            else
                setBlockSize(blockSize);
        }

        public void setSharedSalt(string s)
        {
            // Salt bytes are UTF-16, two per character. Rfc2898DeriveBytes rejects salts shorter
            // than 8 bytes, so the salt needs at least 4 characters.
            aSharedSalt = Encoding.Unicode.GetBytes(s.ToCharArray());
        }

        public void setSharedSalt(char[] c)
        {
            aSharedSalt = Encoding.Unicode.GetBytes(c);
        }

        public void setSharedSalt(byte[] b)
        {
            aSharedSalt = b;
        }

        protected byte[] getSharedSalt()
        {
            return aSharedSalt;
        }

        protected void setIterations(int i)
        {
            iIterations = i;
        }
        protected int getIterations()
        {
            return iIterations;
        }

        protected int getKeySize()
        {
            return iKeySize;
        }

        protected int getBlockSize()
        {
            return iBlockSize;
        }

        protected void setKeySize(int i)
        {
            iKeySize = i;
        }

        protected void setBlockSize(int i)
        {
            iBlockSize = i;
        }

        protected RijndaelManaged getRijndael(byte[] aKey)
        {
            RijndaelManaged aes = new RijndaelManaged();

            aes.KeySize = iKeySize;
            aes.BlockSize = iBlockSize;
            // PBKDF2 over aKey, the shared salt and the iteration count. With 256-bit keys and
            // 128-bit blocks, the first 32 derived bytes become the key and the next 16 the IV.
            // The same aKey therefore always yields the same key and IV.
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(aKey, getSharedSalt(), getIterations());
            aes.Key = rfc.GetBytes(aes.KeySize / 8);
            aes.IV = rfc.GetBytes(aes.BlockSize / 8);
            aes.Mode = CipherMode.CBC;

            return aes;
        }
    }
}

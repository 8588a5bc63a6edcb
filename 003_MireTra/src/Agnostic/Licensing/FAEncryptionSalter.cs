/*
 * Stores a salt as a SecureString for the licence classes that derive from it. It also offers two
 * static helpers: one computes a padding size from a block size, and the other returns a hash
 * string of a given length from FASecurityFunctions.
 */
using MireTra.Agnostic.Security;

namespace MireTra.Agnostic.Licensing
{
    public class FAEncryptionSalter
    {
        private System.Security.SecureString sSalt;

        public FAEncryptionSalter(System.Security.SecureString sSharedSalt)
        {
            setSalt(sSharedSalt);
        }

        
        public void setSalt(System.Security.SecureString s)
        {
            sSalt = s;
        }

        public System.Security.SecureString getSalt()
        {
            return sSalt;
        }


        /// <summary>
        /// Counts how many iMagicSize blocks cover iStringSize, with a minimum of one, adds
        /// iPaddingMult and multiplies by iMagicSize. For example, sizes 10, 4 and 2 give three
        /// blocks, so the result is 4 * (3 + 2) = 20.
        /// </summary>
        public static int getHashPadding(int iStringSize, int iMagicSize, int iPaddingMult)
        {
            int i = 1;
            while ((iStringSize -= iMagicSize) > 0)
            {
                i++;
            }
            return (iMagicSize * (i + iPaddingMult));
        }

        public static string getHash(int iSize, int iSeed = -1)
        {
            return FASecurityFunctions.getSemiRandomHash(iSize, iSeed);
        }
    }
}

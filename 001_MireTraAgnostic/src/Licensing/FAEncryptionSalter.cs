/*
 * Keeps a salt SecureString and offers static helpers that size and produce padding hashes.
 */
using System.Security;

using MireTra.Agnostic.Security;

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Holds a shared salt and provides hash padding helpers.
    /// </summary>
    public class FAEncryptionSalter
    {
        private SecureString sSalt;

        public FAEncryptionSalter(SecureString sSharedSalt)
        {
            setSalt(sSharedSalt);
        }

        public void setSalt(SecureString s)
        {
            sSalt = s;
        }

        public SecureString getSalt()
        {
            return sSalt;
        }

        public static int getHashPadding(int iStringSize, int iMagicSize, int iPaddingMult)
        {
            int iCounter = 1;

            // Counts how many iMagicSize chunks cover iStringSize, with a minimum of one, then
            // adds iPaddingMult more chunks. For 100, 83, 2 the counter reaches 2, giving 83 × 4 =
            // 332. A size of 0 gives 83 × 3 = 249.
            while ((iStringSize = iStringSize - iMagicSize) > 0)
                iCounter++;

            return iMagicSize * (iCounter + iPaddingMult);
        }

        public static string getHash(int iSize)
        {
            return FASecurityFunctions.getSemiRandomHash(iSize);
        }
    }
}

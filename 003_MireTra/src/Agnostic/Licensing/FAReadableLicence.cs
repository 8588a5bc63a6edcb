/*
 * Wraps an FAFingerPrint so that its exported pattern can be stored encrypted with the inherited
 * salt, read back, and compared with a freshly taken one. isMatch refreshes the local print before
 * decrypting the supplied one. It returns FAFingerPrint.patternDiff, which callers compare against
 * a threshold.
 */
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Extensions;

namespace MireTra.Agnostic.Licensing
{
    class FAReadableLicence : FAEncryptionSalter
    {
        private FAFingerPrint fPrint;

        public FAReadableLicence(System.Security.SecureString sSharedSalt) : base(sSharedSalt) 
        {
            fPrint = new FAFingerPrint(new FAPatternOrigin[] { });
        }

        /// <summary>
        /// This overload builds the print through FAFingerPrint's bool constructor with false, not
        /// from an empty array of pattern origins.
        /// </summary>
        public FAReadableLicence(System.Security.SecureString sSharedSalt, bool bNoPrints) : base(sSharedSalt)
        {
            fPrint = new FAFingerPrint(false);
        }

        /// <summary>
        /// Encrypts the print with the salt given at construction, and importDetails and isMatch
        /// decrypt with that same salt.
        /// </summary>
        public string exportDetails()
        {
            string s = getPrints();

            // Encrpyt it with password.
            s = FASecurityFunctions.encryptStringWithPassword(s, getSalt());
            return s;
        }

        public void importDetails(string s)
        {
            s = FASecurityFunctions.decryptStringWithPassword(s, getSalt());
            fPrint.import(s);
        }

        /// <summary>
        /// The argument must be the encrypted form made by exportDetails under the same salt.
        /// refresh runs first so that the comparison uses the current print.
        /// </summary>
        public int isMatch(string sPrint)
        {

            refresh();
            sPrint = FASecurityFunctions.decryptStringWithPassword(sPrint, getSalt());
            return fPrint.patternDiff(sPrint);
            
            

        }

        public string[] getPrintsAsArray()
        {
            return fPrint.exportDetailsArray();
        }

        public string getPrints()
        {
            return fPrint.exportDetails();
        }

        /// <summary>
        /// The print is retaken from an empty list of origins, the same as in the salt-only
        /// constructor.
        /// </summary>
        public void refresh()
        {
            fPrint.refresh(new FAPatternOrigin[] { });
        }
    }
}

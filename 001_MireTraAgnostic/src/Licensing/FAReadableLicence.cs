/*
 * Holds the machine fingerprint for a licence and serialises it, encrypted with the shared salt.
 * exportDetails appends the "**" terminator that FALicence.importLicence searches for. isMatch
 * re-reads the current machine before comparing it with a stored, encrypted print.
 */
using MireTra.Agnostic.Security;
using System.Security;

namespace MireTra.Agnostic.Licensing
{
    class FAReadableLicence : FAEncryptionSalter
    {
        FAFingerPrint fPrint = null;

        public FAReadableLicence(SecureString sSharedSalt)
            : base(sSharedSalt)
        {
            fPrint = new FAFingerPrint();
        }

        /// <summary>
        /// bNoPrints is not read; this overload always passes false to FAFingerPrint.
        /// </summary>
        public FAReadableLicence(SecureString sSharedSalt, bool bNoPrints)
            : base(sSharedSalt)
        {
            fPrint = new FAFingerPrint(false);
        }

        public string exportDetails() {
            string s = getPrints();
            s = FASecurityFunctions.encryptStringWithPassword(s, getSalt());
            s += "**";
            return s;
        }

        public void importDetails(string s) {       
            s = FASecurityFunctions.decryptStringWithPassword(s, getSalt());
            fPrint.import(s);
        }

        public int isMatch(string sPrint) {
            refresh();
            sPrint = FASecurityFunctions.decryptStringWithPassword(sPrint, getSalt());
            // FALicence treats a result above 1 as a mismatch.
            return fPrint.patternDiff(sPrint);
        }

        public string[] getPrintsAsArray() {
            return fPrint.exportDetailsArray();
        }

        public string getPrints() {
            return fPrint.exportDetails();
        }

        public void refresh() {
            fPrint.refresh();
        }
    }
}

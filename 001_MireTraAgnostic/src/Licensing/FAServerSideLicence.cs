/*
 * Licence variant whose loading imports the stored fingerprints instead of checking them against
 * the current machine. It also makes expiry and authentication publicly settable and exposes the
 * stored prints.
 */
using System.Security;
using System;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.File;

namespace MireTra.Agnostic.Licensing
{
    public class FAServerSideLicence : FALicence
    {
        public FAServerSideLicence(SecureString sProduct, SecureString sSharedSalt) : base(sProduct, sSharedSalt) { }

        public FAServerSideLicence(SecureString sProduct, SecureString sSharedSalt, bool bLoadPrint) : base(sProduct, sSharedSalt, bLoadPrint) { }

        public FAServerSideLicence(SecureString sProduct, char[] cSalt) : base (sProduct, cSalt) { }

        protected override void loadLicenceData(DateTime d, string sCont, SecureString sKey) {
            loadLicenceData(d, sCont, sKey, false);
        }

        public void setExpiry(DateTime st) {
            // Stores the date's ticks, which the long overload converts to a day count.
            setDayOfExpiry(st.Ticks);
        }

        public string[] getDigitalPrintsAsArray() {
            return getPrintsAsArray();
        }

        public string getDigitalPrints() {
            return getPrints();
        }

        /// <summary>
        /// Hides the protected base method so it can be called publicly.
        /// </summary>
        public new void setAuthentication(string s) {
            base.setAuthentication(s);
        }
    }
}

/*
 * Holds a single FAServerSideLicence together with the key and file path it was opened with, and
 * forwards reads and edits to it. loadlicence or importLicence must run first; until then ssL is
 * null and every other method throws. Each load replaces the previous licence.
 */
using System;
using MireTra.Agnostic.Security;
using System.Security;
using MireTra.Agnostic.File;

namespace MireTra.Agnostic.Licensing
{
    public class FAServerSideLicenceManager
    {
        FAServerSideLicence ssL = null;
        SecureString sLockKey;
        string sLicPath = "";

        public void loadlicence(string sPath,SecureString sProd, SecureString sSalt, SecureString sKey) {
            if (ssL != null) ssL = null;
            sLockKey = sKey;
            sLicPath = sPath;
            // The three-argument constructor leads to FAReadableLicence building its fingerprint
            // with FAFingerPrint(false).
            ssL = new FAServerSideLicence(sProd, sSalt, true);
            ssL.loadLicenceDetails(sPath, sKey);
        }
        
        public void importLicence(string sContent, SecureString sProd, SecureString sSalt, SecureString sKey){
            if (ssL != null) ssL = null;
            sLockKey = sKey;
            // An imported licence has no path, so saveLicence afterwards passes an empty path;
            // exportLicence returns the content instead.
            sLicPath = "";
            ssL = new FAServerSideLicence(sProd, sSalt, true);
            ssL.importRawDetails(sContent, sKey);
        }

        public void deactivate() {
            ssL.deactivate();
        }

        public string getAuthentication() {
            return ssL.getAuthentication();
        }

        public void setAuthentication(string a) {
            ssL.setAuthentication(a);
        }

        public string getRegisteredEmail() {
            return ssL.getEmail();
        }

        public DateTime getExpiry() {
            return ssL.getDateOfExpiry();
        }

        public void setLicenceExpiry(DateTime dt) {
            ssL.setExpiry(dt);
        }

        public string[] getDigitalPrintsAsArray() {
            return ssL.getDigitalPrintsAsArray();
        }

        public string getDigitalPrints() {
            return ssL.getDigitalPrints();
        }

        public void saveLicence() {
            // Re-encrypts with the stored key and stamps the file time again, so the saved file
            // can be read back with loadlicence.
            ssL.saveLicenceDetails(sLicPath, sLockKey);
        }

        public string exportLicence() {
            return ssL.exportLicenceDetails(sLockKey);
        }
    }
}

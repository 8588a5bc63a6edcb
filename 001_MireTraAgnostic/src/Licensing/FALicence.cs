/*
 * Combines three parts into one licence: the expiry and authentication fields inherited from
 * FAWritiableLicence, the credentials in cl and the machine fingerprints in rl. exportLicence
 * joins them into a fixed-length "**"-separated string. exportLicenceDetails encrypts that string
 * with a password built from a minute-resolution timestamp, the caller's key and the product salt,
 * then appends the timestamp ticks. Loading reverses this. loadLicenceDetails takes the timestamp
 * from the file's last-write time and importRawDetails takes it from the appended ticks. Both
 * reach importLicence through the virtual loadLicenceData, which subclasses can redirect.
 */
using MireTra.Agnostic.Error;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Security;
using System;
using System.IO;
using System.Security;
using System.Threading;

namespace MireTra.Agnostic.Licensing
{
    public class FALicence : FAWritiableLicence
    {
        /// <summary>
        /// Length, in characters, that every exported licence string is cut to.
        /// </summary>
        private const int iLicSizeBytes = 128000;
        /// <summary>
        /// Length of each padding block written by getHash; importLicence skips exactly this many
        /// characters twice, so the two must agree.
        /// </summary>
        private const int iMagicNumber = 7183;

        FAReadableLicence rl;
        FACredentials cl;
        /// <summary>
        /// Background saver thread; it is never cleared after it finishes, so each later save
        /// aborts it before starting a new one.
        /// </summary>
        Thread tSaver = null;

        FALicenceStatus eLicenceStatus = FALicenceStatus.UNLICENCED;

        public FALicence(SecureString sProduct, SecureString sSharedSalt) : base(sProduct) {
            rl = new FAReadableLicence(sSharedSalt);
            cl = new FACredentials(sSharedSalt); 
        }

        public FALicence(SecureString sProduct, SecureString sSharedSalt, bool bNoPrints) : base(sProduct) {
            rl = new FAReadableLicence(sSharedSalt, bNoPrints);
            cl = new FACredentials(sSharedSalt);
        }

        public FALicence(SecureString sProduct, char[] cSalt) : base(sProduct) {
            rl = new FAReadableLicence(FASecurityFunctions.charArrayToSecureString(cSalt));
            cl = new FACredentials(FASecurityFunctions.charArrayToSecureString(cSalt));
        }

        #region Public-interface
        #region Main Methods

        public void deactivate() {
            // Clears authentication and sets expiry to day 1 through the int overload, a day count
            // from DateTime tick zero that lies in the past.
            setAuthentication("");
            setDayOfExpiry(1);
        }
        #endregion


        #region Environment
        /// <summary>
        /// Setter for the credentials stored within this licence
        /// </summary>
        /// <param name="c">The credentials to store in this licence</param>
        public void setCredentials(FACredentials c)
        {
            cl = c;
        }
        #endregion


        #region Status

        private void setLicenceStatus(FALicenceStatus ls) {
            eLicenceStatus = ls;
        }

        /// <summary>
        /// Getter for the current licencing status
        /// </summary>
        /// <returns></returns>
        public FALicenceStatus getLicenceStatus() {
            return eLicenceStatus;
        }

        protected void setLicenced() {
            setLicenceStatus(FALicenceStatus.LICENCED);
        }

        protected void setRecheck() {
            setLicenceStatus(FALicenceStatus.RECHECK);
        }

        protected void setUnlicenced() {
            setLicenceStatus(FALicenceStatus.UNLICENCED);
        }

        protected void setChecking() {
            setLicenceStatus(FALicenceStatus.CHECKING);
        }

        protected void setErrored() {
            setLicenceStatus(FALicenceStatus.ERROR);
        }

        protected void setExpired() {
            setLicenceStatus(FALicenceStatus.EXPIRED);
        }

        protected void setActivating() {
            setLicenceStatus(FALicenceStatus.ACTIVATING);
        }

        protected void setDeactivating() {
            setLicenceStatus(FALicenceStatus.DEACTIVATING);
        }
        #endregion
        #endregion


        #region Protected-child functions
        #region Export
        string exportLicence(string sKey) {
            // Layout: padding, credentials, "**", licence fields, "**", status name, "**",
            // padding, fingerprints ending in "**", "**", padding. The inner sections are
            // encrypted with sKey, which here is the timestamp string.
            string str = getHash(iMagicNumber);
            str += cl.exportDetails(sKey);
            str += "**";
            str += exportDetails(sKey);
            str += "**";
            str += getLicenceStatus().ToString();
            str += "**";
            str += getHash(iMagicNumber);
            string sPrintInfo = rl.exportDetails();
            str += sPrintInfo;
            str += "**";
            str += getHash(iLicSizeBytes);
            // The trailing getHash(iLicSizeBytes) block must bring the string to at least
            // iLicSizeBytes characters or Substring throws; the result is always exactly that
            // long.
            return str.Substring(0, iLicSizeBytes);
        }
        #endregion

        #region Access


        protected SecureString getPass() {
            return cl.getSecurePass();
        }

        protected string[] getPrintsAsArray() {
            return rl.getPrintsAsArray();
        }

        protected string getPrints() {
            return rl.getPrints();
        }

        public string getEmail() {
            return cl.getEmail();
        }
        #endregion


        #region Refresh

        /// <summary>
        /// Refreshes the machine prints and saves the licence to file on a background thread
        /// </summary>
        /// <param name="sPath">Full path to the file to be saved</param>
        /// <param name="sPass">The key used to encrypt the licence</param>
        /// <param name="iThreadDepth">The number of restarts of the saving thread so far</param>
        public void refreshAndSaveAsync(string sPath, SecureString sPass, int iThreadDepth = 0) {
            // At depth 0 with a saver present, the call aborts it and recurses once with depth 1,
            // which finds tSaver null and starts a new thread; the exception is only reached when
            // a caller passes 2 or more.
            if (iThreadDepth > 1)
                throw new FAError_ThreadTooDeep();

            if (tSaver == null) {
                tSaver = new Thread(new ParameterizedThreadStart(refreshSaverAsync));
                tSaver.Name = "T: " + Languages.getTextCapitalised(LANG.func_noun_lic);

                // Path and key travel as one object array because ParameterizedThreadStart takes a
                // single object.
                tSaver.Start(new Object[] { sPath, sPass });
            } else {
                tSaver.Abort();
                tSaver = null;

                refreshAndSaveAsync(sPath, sPass, iThreadDepth += 1);
            }
        }

        protected SecureString getPC() {
            return rl.getSalt();
        }

        public void refresh() {
            rl.refresh();
        }

        void refreshSaverAsync(object s) {
            // Runs on the saver thread, so the error for a wrong argument is raised there, not to
            // the caller of refreshAndSaveAsync.
            if (s != null && s.GetType() == typeof(object[])) {
                object[] o = (object[])s;
                string sPath = (string)o[0];
                SecureString sPass = (SecureString)o[1];

                // Fingerprints are re-read before saving so the file reflects the current machine.
                refresh();

                saveLicenceDetails(sPath, sPass);
            } else
                throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_path));
        }
        #endregion Refresh

        public string exportLicenceDetails(SecureString sKey) {
            return exportLicenceDetails(DateTime.UtcNow, sKey);
        }

        public string exportLicenceDetails(DateTime dtNow, SecureString sKey) {
            // The timestamp is minute-resolution and culture-formatted; loading must rebuild the
            // same text from the same instant and culture for decryption to succeed.
            string sNow = (dtNow.ToShortDateString() + dtNow.ToShortTimeString());

            // Encrypt the licence key
            string str = exportLicence(sNow);
            str = FASecurityFunctions.encryptStringWithPassword(str, sNow + FASecurityFunctions.SecureStringToString(sKey) + FASecurityFunctions.SecureStringToString(getSalt()));
            
            // Append the licence key time
            string s = FASecurityFunctions.getSemiRandomAlpha(32);

            // The tail is the reversed tick digits followed by getSemiRandomAlpha characters, cut
            // to 32. Eighteen-digit ticks leave 14 of those characters. importRawDetails reads
            // digits until the first non-digit, so it depends on the character after them not
            // being a digit.
            s = FAFormatter.Reverse(dtNow.Ticks.ToString()) + s;

            return str + s.Substring(0, 32);
        }

        public void saveLicenceDetails(string sPath, SecureString sKey) {
            DateTime d = DateTime.UtcNow;

            string str = exportLicenceDetails(d, sKey);

            FAFileFunctions.setTextContent(sPath, str);

            FileInfo fi = new FileInfo(sPath);
            // The file's last-write time is set to the instant used in the password because
            // loadLicenceDetails rebuilds the password from it; moving that timestamp into another
            // minute stops the file from loading.
            fi.LastWriteTimeUtc = d;
        }

        public void loadLicenceDetails(string sPath, SecureString sKey) {
            string str = FAFileFunctions.getTextContent(sPath);

            // An empty result from getTextContent is reported as an open error.
            if (str == "")
                throw new FAError_FileOpenError(sPath);

            FileInfo fi = new FileInfo(sPath);

            // Drops the last 34 characters, which cover the 32-character tail; the timestamp comes
            // from the file rather than the tail.
            loadLicenceData(fi.LastWriteTimeUtc, str.Substring(0, str.Length - 34), sKey);
        }

        protected virtual void loadLicenceData(DateTime d, string sCont, SecureString sKey) {
            // The default path compares stored fingerprints with this machine, and
            // FAServerSideLicence overrides it to import them instead. The three-argument calls
            // elsewhere bind to this overload rather than to the four-argument one with a default,
            // so the override takes effect.
            loadLicenceData(d, sCont, sKey, true);
        }

        protected void loadLicenceData(DateTime d, string sCont, SecureString sKey, bool bMatch = true) {
            string sNow = (d.ToShortDateString() + d.ToShortTimeString());
            // The timestamp text also serves as the key for the inner sections, matching
            // exportLicence(sNow).
            SecureString ss = FASecurityFunctions.charArrayToSecureString(sNow.ToCharArray());
            sCont = FASecurityFunctions.decryptStringWithPassword(sCont, sNow + FASecurityFunctions.SecureStringToString(sKey) + FASecurityFunctions.SecureStringToString(getSalt()));       
           
            importLicence(sCont, ss, bMatch);
        }

        public void importRawDetails(string sCont, SecureString sKey) {
            // Reads the reversed timestamp digits from the end of the string
            string s = sCont.Substring(sCont.Length - 32);
            int iStop = 0;
            for (int i = 0; i < s.Length; i++)
            {
                int x;
                try
                {
                    x = int.Parse(s[i].ToString());
                }
                catch
                {
                    iStop = i;
                    break;
                }
            }

            // iStop stays 0 when the first character is not a digit or when all 32 are digits, and
            // both cases are rejected. Example: ticks 1234 stored as "4321" followed by letters
            // give iStop 4, and reversing restores 1234.
            if (iStop == 0)
                throw new FAError_BadLicenceImport();

            s = s.Substring(0, iStop);
            s = FAFormatter.Reverse(s);
            DateTime d = new DateTime(long.Parse(s));

            loadLicenceData(d, sCont.Substring(0, sCont.Length - 32), sKey);
        }

        void importLicence(string sEncrypt, SecureString sKey, bool bMatch = true) {
            // Skip the leading padding before the credentials
            int i = sEncrypt.IndexOf("**") - iMagicNumber;
            cl.importDetails(sEncrypt.Substring(iMagicNumber, i), FASecurityFunctions.SecureStringToString(sKey));
            sEncrypt = sEncrypt.Substring(iMagicNumber + i + 2);

            i = sEncrypt.IndexOf("**");
            importDetails(sEncrypt.Substring(0, i), FASecurityFunctions.SecureStringToString(sKey));
            // Finds the same separator again, so the next line moves sEncrypt past the licence
            // fields.
            i = sEncrypt.IndexOf("**");
            sEncrypt = sEncrypt.Substring(i + 2);

            // Get the licence status
            i = sEncrypt.IndexOf("**");
            setLicenceStatus((FALicenceStatus)FATypeConversionFunctions.stringValueToEnum(sEncrypt.Substring(0, i), typeof(FALicenceStatus)));
            // Skips the separator plus the second padding block.
            sEncrypt = sEncrypt.Substring(i + 2 + iMagicNumber);

            // Get the fingerprint component
            i = sEncrypt.IndexOf("**");
            if (bMatch) {
                // More than one differing print pattern turns the licence into a trial whose
                // expiry setTrial puts ten days in the past.
                if (rl.isMatch(sEncrypt.Substring(0, i)) > 1)
                    setTrial();
            } else
                rl.importDetails(sEncrypt.Substring(0, i));
        }
        #endregion
    }
}

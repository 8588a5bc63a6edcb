/*
 * Builds, encrypts, saves and reloads a licence made of three parts: the inherited expiry and
 * check-day details, an FACredentials block, and an FAReadableLicence print. exportLicence joins
 * these parts with ** separators between blocks of random hash padding and cuts the result to a
 * fixed length. exportLicenceDetails then encrypts it with the caller's key plus the product
 * value. loadLicenceData removes that outer encryption, and importLicence walks the separators
 * back. FALicence checks the stored print against a fresh one on import, while FAServerSideLicence
 * loads the stored print without comparing it and makes protected members public.
 */
using System;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Error;
using System.Threading;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Extensions;

namespace MireTra.Agnostic.Licensing
{
    public class FALicence : FAWritiableLicence
    {
        // Constructors

        public FALicence(System.Security.SecureString sProduct, System.Security.SecureString sSharedSalt) : base(sProduct)
        {
            // rl and cl hold the shared salt, whereas getSalt on this object returns sProduct as
            // passed to the base class. Both values take part in the encryption below.
            rl = new FAReadableLicence(sSharedSalt);
            cl = new FACredentials(sSharedSalt);
        }

        public FALicence(System.Security.SecureString sProduct, System.Security.SecureString sSharedSalt, bool bNoPrints) : base(sProduct)
        {
            rl = new FAReadableLicence(sSharedSalt, bNoPrints);
            cl = new FACredentials(sSharedSalt);
        }

        /// <summary>
        /// Each part gets its own SecureString built from the same characters.
        /// </summary>
        public FALicence(System.Security.SecureString sProduct, char[] cSalt):base(sProduct)
        {
            rl = new FAReadableLicence(FASecurityFunctions.charArrayToSecureString(cSalt));
            cl = new FACredentials(FASecurityFunctions.charArrayToSecureString(cSalt));
        }

        /// <summary>
        /// Clears the authentication string and picks a full-check day from 1 to 27, because
        /// Random.Next excludes its upper bound. It also sets the little check to 3 and the expiry
        /// to day 1, a count from DateTime tick zero that is long past.
        /// </summary>
        protected void deactivate()
        {
            Random r = new Random();
            setAuthentication("", r.Next(1,28),3);
            setDayOfExpiry(1);

        }

        public void setCredentials(FACredentials c)
        {
            cl = c;
        }

        protected void setLicenceStatus(FALicenceStatus ls)
        {
            eLicenceStatus = ls;
        }

        public FALicenceStatus getLicenceStatus()
        {
            return eLicenceStatus;
        }

        protected void setLicenced()
        {
            setLicenceStatus(FALicenceStatus.LICENCED);
        }

        protected void setRecheck()
        {
            setLicenceStatus(FALicenceStatus.RECHECK);
        }

        protected void setUnlicenced()
        {
            setLicenceStatus(FALicenceStatus.UNLICENCED);
        }

        protected void setLoading()
        {
            setLicenceStatus(FALicenceStatus.LOADING);
        }

        protected void setChecking()
        {
            setLicenceStatus(FALicenceStatus.CHECKING);
        }

        protected void setErrored()
        {
            setLicenceStatus(FALicenceStatus.ERROR);
        }

        protected void setExpired()
        {
            setLicenceStatus(FALicenceStatus.EXPIRED);
        }

        protected void setActivating()
        {
            setLicenceStatus(FALicenceStatus.ACTIVATING);
        }

        protected void setDeactivating()
        {
            setLicenceStatus(FALicenceStatus.DEACTIVATING);
        }


        /// <summary>
        /// Every exported licence is cut to this many characters before the outer encryption.
        /// </summary>
        private const int iLicSizeBytes = 32000;
        /// <summary>
        /// This is the length of the random padding written at the start and before the print.
        /// importLicence skips exactly this many characters, so the hash from getHash is taken to
        /// be this long.
        /// </summary>
        private const int iMagicNumber = 7183;
        private FAReadableLicence rl;
        private FACredentials cl;

        // Dedicated licence saver.
        private Thread tSaver;

        private FALicenceStatus eLicenceStatus;
        
        /// <summary>
        /// sKey encrypts the credentials and the licence details, while rl encrypts the print with
        /// its own salt. The layout is: padding, credentials, **, details, **, status name, **,
        /// padding, print, **, **, then filler.
        /// </summary>
        private string exportLicence(string sKey)
        {
            string s = FAEncryptionSalter.getHash(iMagicNumber);

            s += cl.exportDetails(sKey);
            s += "**";
            s += exportDetails(sKey);
            s += "**";
            s += getLicenceStatus().ToString();
            s += "**";
            s += FAEncryptionSalter.getHash(iMagicNumber);
            string sEmbed = rl.exportDetails();


            s += sEmbed;
            s += "**";
            s += "**";

            // The filler makes the string long enough for the Substring below to take
            // iLicSizeBytes characters, giving a fixed-length result.
            s += FAEncryptionSalter.getHash(iLicSizeBytes);

            return s.Substring(0, iLicSizeBytes);


        }

        protected System.Security.SecureString getPass()
        {
            return cl.getSecurePass();
        }

        protected string[] getPrintsAsArray()
        {
            return rl.getPrintsAsArray();
        }

        protected string getPrints()
        {
            return rl.getPrints();
        }

        public string getEmail()
        {
            return cl.getEmail();
        }

        /// <summary>
        /// Runs refresh and saveLicenceDetails on one named background thread. If a save thread
        /// already exists, it is aborted and the method calls itself once with a higher depth.
        /// tSaver is null by then, so that call starts a new thread; a depth above 1 throws
        /// FAError_ThreadTooDeep.
        /// </summary>
        public void refreshAndSaveAsync(string sPath, System.Security.SecureString sPass, int iThreadDepth=0)
        {
            if (iThreadDepth > 1)
            {
                throw new FAError_ThreadTooDeep();
            }
            if (tSaver == null)
            {
                tSaver = new Thread(new ParameterizedThreadStart(refreshSaverAsync));
                tSaver.Name = "T: " + Languages.getTextCapitalised(LANG.func_noun_lic);
                tSaver.Start(new object[]{sPath, sPass});
            }
            else
            {
                tSaver.Abort();
                tSaver = null;
                refreshAndSaveAsync(sPath, sPass, ++iThreadDepth);
            }
        }

        protected System.Security.SecureString getPC()
        {
            return rl.getSalt();
        }

        public void refresh()
        {
            rl.refresh();
        }

        /// <summary>
        /// This is the thread body, and its argument must be the object[] of a path and a
        /// SecureString built in refreshAndSaveAsync. Any other argument throws, and it throws on
        /// the worker thread.
        /// </summary>
        private void refreshSaverAsync(object s)
        {
            if (s != null && s.GetType() == typeof(object[]))
            {
                object[] o = (object[])s;

                string sPath = (string)o[0];
                System.Security.SecureString sPass = (System.Security.SecureString)o[1];

                refresh();
                saveLicenceDetails(sPath, sPass);
                return;
            }
            throw new FAError_InvalidParameter(Languages.getText(LANG.func_noun_path));
        }

        /// <summary>
        /// The inner parts are encrypted with the product value from getSalt, not with sKey. The
        /// outer layer uses sKey's text followed by that product value, so loading needs both.
        /// </summary>
        public string exportLicenceDetails(System.Security.SecureString sKey)
        {
            string s;
            
            try
            {
                s = exportLicence(MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(getSalt()));
            }
            catch (FAError_Licence_Digital_Print_Empty)
            {
                // If the print is empty, rl is refreshed to fill it and the export is tried once
                // more. A second failure propagates to the caller.
                refresh();
                s = exportLicence(MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(getSalt()));
            }
            catch { throw; }



            s = MireTra.Agnostic.Security.FASecurityFunctions.encryptStringWithPassword(s, MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(sKey) + MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(getSalt()));
            return s;
        }

        public void saveLicenceDetails(string sPath, System.Security.SecureString sKey)
        {
            string s = exportLicenceDetails(sKey);

            FAFileFunctions.setTextContent(sPath, s);
        }


        /// <summary>
        /// Reads the file's text, and an empty result is reported as FAError_FileOpenError before
        /// any decryption.
        /// </summary>
        public virtual void loadLicenceDetails(string sPath, System.Security.SecureString sKey)
        {
            string sCont = FAFileFunctions.getTextContent(sPath, -1);

            if (sCont == "")
            {
                throw new FAError_FileOpenError(sPath);
            }
            loadLicenceData(sCont, sKey);
        }

        /// <summary>
        /// This virtual hook lets subclasses choose whether the stored print is matched or simply
        /// imported. This version matches it.
        /// </summary>
        protected virtual void loadLicenceData(string sCont, System.Security.SecureString sKey)
        {
            loadLicenceData(sCont, sKey, true);

        }

        protected void loadLicenceData(string sCont, System.Security.SecureString sKey, bool bMatch=true)
        {


            // The password must equal the one built in exportLicenceDetails: the key text followed
            // by the product value.
            sCont = MireTra.Agnostic.Security.FASecurityFunctions.decryptStringWithPassword(sCont, MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(sKey) + MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(getSalt()));

            importLicence(sCont, getSalt(), bMatch);
        }

        public void importRawDetails(string sCont, System.Security.SecureString sKey)
        {
            loadLicenceData(sCont, sKey);
        }

        /// <summary>
        /// The status is LOADING while parsing runs, and any exception sets it to ERROR and is
        /// rethrown. The parser assumes that no segment contains **.
        /// </summary>
        private void importLicence(string sEncrypt, System.Security.SecureString sKey, bool bMatch=true)
        {
            setLicenceStatus(FALicenceStatus.LOADING);

            
            try
            {
                // This is the length of the credentials segment: the position of the first **
                // minus the leading padding. For example, with 7183 characters of padding and **
                // at index 7283, it reads 100 characters starting from index 7183.
                int iIndex = sEncrypt.IndexOf("**") - iMagicNumber;

                cl.importDetails(sEncrypt.Substring(iMagicNumber, iIndex), FASecurityFunctions.SecureStringToString(sKey));

                // Skips the padding, the credentials and the two separator characters.
                sEncrypt = sEncrypt.Substring(iMagicNumber + iIndex + 2);

                iIndex = sEncrypt.IndexOf("**");

                // Import licence details.
                importDetails(sEncrypt.Substring(0, iIndex), MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(sKey));

                iIndex = sEncrypt.IndexOf("**");

                sEncrypt = sEncrypt.Substring(iIndex + 2);

                iIndex = sEncrypt.IndexOf("**");

                // Parses the status from the name that ToString wrote in exportLicence.
                FALicenceStatus ls = (FALicenceStatus)(Object)FATypeConversionFunctions.stringValueToEnum(sEncrypt.Substring(0, iIndex), typeof(FALicenceStatus));

                // Skips the status, its separator and the second padding block, which leaves the
                // print at the start.
                sEncrypt = sEncrypt.Substring(iIndex + 2 + iMagicNumber);

                iIndex = sEncrypt.IndexOf("**");

                if (bMatch)
                {
                    // If the stored print differs from the current one by more than 3, setTrial
                    // shortens the licence.
                    if (rl.isMatch(sEncrypt.Substring(0, iIndex)) > 3)
                    {
                        setTrial();
                    }
                }
                else
                {
                    // On the server side, the stored print is loaded into rl without any
                    // comparison, so it can be read back later.
                    rl.importDetails(sEncrypt.Substring(0, iIndex));
                }

                // The stored status is restored last, after any setTrial call.
                setLicenceStatus(ls);
            }
            catch (Exception e)
            {
                setLicenceStatus(FALicenceStatus.ERROR);
                throw e;
            }

        }

        
    }

    /// <summary>
    /// Loads licences without matching the print and exposes status, authentication, expiry and
    /// print readers publicly.
    /// </summary>
    public class FAServerSideLicence : FALicence
    {
        public FAServerSideLicence(System.Security.SecureString sProduct, System.Security.SecureString sSharedSalt) : base(sProduct, sSharedSalt) { }

        public FAServerSideLicence(System.Security.SecureString sProduct, System.Security.SecureString sSharedSalt, bool bLoadPrint) : base(sProduct, sSharedSalt, bLoadPrint) { }


        public FAServerSideLicence(System.Security.SecureString sProduct, char[] cSalt) : base(sProduct, cSalt) { }

        protected override void loadLicenceData(string sCont, System.Security.SecureString sKey)
        {
            loadLicenceData(sCont, sKey, false);
        }

        public void setExpiry(DateTime st)
        {
            // Counts whole days since DateTime tick zero and drops any fraction. A date at noon is
            // stored as its day, and getDateOfExpiry later returns that date at midnight.
            TimeSpan ts = new TimeSpan(st.Ticks);

            setDayOfExpiry((int)ts.TotalDays);
        }

        public string[] getDigitalPrintsAsArray()
        {
            return getPrintsAsArray();
        }

        public string getDigitalPrints()
        {
            return getPrints();
        }


        /// <summary>
        /// The new modifier hides the protected base members so that they become public on this
        /// type.
        /// </summary>
        new public void setAuthentication(string s, int iF, int iL)
        {
            base.setAuthentication(s, iF, iL);
        }

        new public void deactivate()
        {
            base.deactivate();
        }

        new public void setState(FALicenceStatus s)
        {
            setLicenceStatus(s);
        }
    }
}

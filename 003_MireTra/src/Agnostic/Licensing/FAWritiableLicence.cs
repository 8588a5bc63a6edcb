/*
 * Keeps a licence's expiry and check schedule as whole-day counts from DateTime tick zero, along
 * with an authentication string and an offline flag. It turns these values into a single
 * password-encrypted, **-separated string and reads them back from it. refreshDaily compares the
 * expiry with the current UTC day and, once that day has passed, calls setTrial, which rewrites
 * the expiry and the check days. checkDaysOfOperation and getDateOfExpiry both run refreshDaily
 * before reading. FAServerSideLicenceManager holds one FAServerSideLicence together with the path
 * and key it was loaded with, and forwards calls to it.
 */
using System;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Extensions;

namespace MireTra.Agnostic.Licensing
{
    public class FAWritiableLicence : FAEncryptionSalter
    {
        /// <summary>
        /// This is a day count from DateTime tick zero, as written by setExpiry and read by
        /// getDateOfExpiry.
        /// </summary>
        private int iDayOfExiry = 0;
        private bool bOffline = false;

        private int iDayOfNextLittleCheck = 2;
        private int iDayOfNextFullCheck = 15;

        private string sAuthenticate = "";

        public FAWritiableLicence(System.Security.SecureString sProd) : base(sProd) { }

        /// <summary>
        /// The fields are written in the order expiry, little check, full check, authentication,
        /// offline. importDetails reads them back in that order, so the authentication text must
        /// not contain **.
        /// </summary>
        public string exportDetails(string sKey)
        {
            string s = iDayOfExiry.ToString();
            s += "**";
            s += iDayOfNextLittleCheck.ToString();
            s += "**";
            s += iDayOfNextFullCheck.ToString();
            s += "**";
            s += sAuthenticate;
            s += "**";
            s += bOffline.ToString();
            

            s = MireTra.Agnostic.Security.FASecurityFunctions.encryptStringWithPassword(s, sKey);

            return s;
        }

        /// <summary>
        /// int.Parse and bool.Parse throw on malformed text. bool.Parse accepts the True or False
        /// that bool.ToString writes.
        /// </summary>
        public void importDetails(string s, string sKey)
        {
            s = MireTra.Agnostic.Security.FASecurityFunctions.decryptStringWithPassword(s, sKey);

            setDayOfExpiry(int.Parse(s.Substring(0, s.IndexOf("**"))));

            s = s.Substring(s.IndexOf("**") + 2);

            int iLittle = int.Parse(s.Substring(0, s.IndexOf("**")));

            s = s.Substring(s.IndexOf("**") + 2);

            int iFull = int.Parse(s.Substring(0, s.IndexOf("**")));

            s = s.Substring(s.IndexOf("**") + 2);

            // setAuthentication takes the full check day before the little one, which is the
            // reverse of the stored order.
            setAuthentication(s.Substring(0, s.IndexOf("**")), iFull, iLittle);

            s = s.Substring(s.IndexOf("**") + 2);
            
            bOffline = bool.Parse(s);


        }

        protected void setAuthentication(string s, int iF, int iL)
        {
            iDayOfNextFullCheck = iF;
            iDayOfNextLittleCheck = iL;
            sAuthenticate = s;
        }

        public string getAuthentication()
        {
            return sAuthenticate;
        }

        protected int getDayOfExpiry()
        {
            return iDayOfExiry;
        }

        protected void setDayOfExpiry(int i)
        {
            iDayOfExiry = i;
        }

        protected int getDayOfNextLittleCheck()
        {
            return iDayOfNextLittleCheck;
        }

        protected int getDayOfNextFullCheck()
        {
            return iDayOfNextFullCheck;
        }

        /// <summary>
        /// Runs refreshDaily first so that an expired licence is handled before encryption. The
        /// password is the SHA-256 string of sKey followed by the salt text.
        /// </summary>
        public string checkDaysOfOperation(string sKey)
        {
            

            refreshDaily();

            return MireTra.Agnostic.Security.FASecurityFunctions.encryptStringWithPassword(getDayOfExpiry().ToString(), MireTra.Agnostic.Security.FASecurityFunctions.stringToSHA256String_Unicode(sKey + MireTra.Agnostic.Security.FASecurityFunctions.SecureStringToString(getSalt())));
        }

        public DateTime getDateOfExpiry()
        {
            refreshDaily();

            TimeSpan ts = new TimeSpan(getDayOfExpiry(), 0, 0, 0);

            // Adds the day count to tick zero, so the result is midnight of that day.
            return new DateTime(0).AddDays(ts.TotalDays);
        }

        /// <summary>
        /// Clears the authentication string and sets the little check to 1. The full check becomes
        /// tomorrow's UTC day of the month; on the 31st, for example, that is 1.
        /// </summary>
        protected void setTrial()
        {
            

            TimeSpan tsNow = new TimeSpan(DateTime.UtcNow.Ticks);

            int iTempDayOfExpiry = getDayOfExpiry() - (int)tsNow.TotalDays;

            if (iTempDayOfExpiry > 0)
            {
                // Get half the days to expiry.
                setDayOfExpiry(iTempDayOfExpiry / 2);
            }
            else
            {
                // When the expiry has already been reached or passed, it is set to ten days before
                // today. For example, a current day count of 740000 gives 739990.
                setDayOfExpiry((int)tsNow.TotalDays - 10);
            }



            // Regenerate trial check days.
            setAuthentication("", (DateTime.UtcNow.AddDays(1)).Day, 1);
        }

        /// <summary>
        /// Compares the whole expiry day with the fractional current day, so an expiry equal to
        /// today's count is treated as passed once the day has begun. setTrial can leave the expiry
        /// in the past, and in that case every later call runs setTrial again.
        /// </summary>
        protected void refreshDaily()
        {
            TimeSpan tsNow = new TimeSpan(DateTime.UtcNow.Ticks);

            // If it's in the past.
            if (getDayOfExpiry() < tsNow.TotalDays)
            {
               
                setTrial();
            }
        }

    }

    /// <summary>
    /// loadlicence or importLicence must run first, because every other method uses ssL.
    /// </summary>
    public class FAServerSideLicenceManager
    {
        private string sLicPath = "";
        private FAServerSideLicence ssL;
        private System.Security.SecureString sLockKey;

        /// <summary>
        /// The third constructor argument selects FAReadableLicence's bool overload. sKey and sPath
        /// are kept for later use by saveLicence and exportLicence.
        /// </summary>
        public void loadlicence(string sPath, System.Security.SecureString sProd, System.Security.SecureString sSalt, System.Security.SecureString sKey)
        {
            if (ssL != null) { ssL = null; }

            sLockKey = sKey;
            sLicPath = sPath;
            ssL = new FAServerSideLicence(sProd, sSalt, true);
            ssL.loadLicenceDetails(sPath, sKey);
        }

        public void importLicence(string sContent, System.Security.SecureString sProd, System.Security.SecureString sSalt, System.Security.SecureString sKey)
        {
            if (ssL != null) { ssL = null; }

            sLockKey = sKey;
            // Imported content has no file path, so the stored path is cleared.
            sLicPath = "";
            ssL = new FAServerSideLicence(sProd, sSalt, true);
            ssL.importRawDetails(sContent, sKey);
        }

        public void deactivate()
        {
            ssL.deactivate();
        }
        public string getAuthentication()
        {
            return ssL.getAuthentication();
        }

        public void setAuthentication(string a, int iF, int iL)
        {
            ssL.setAuthentication(a, iF, iL);
        }

        public void setState(FALicenceStatus s)
        {
            ssL.setState(s);
        }

        public string getRegisteredEmail()
        {
            return ssL.getEmail();
        }

        public DateTime getExpiry()
        {
            return ssL.getDateOfExpiry();
        }

        public void setLicenceExpiry(DateTime dt)
        {
            ssL.setExpiry(dt);
        }

        public string[] getDigitalPrintsAsArray()
        {
            return ssL.getDigitalPrintsAsArray();
        }

        public string getDigitalPrints()
        {
            return ssL.getDigitalPrints();
        }

        public void saveLicence()
        {
            ssL.saveLicenceDetails(sLicPath, sLockKey);
        }

        public string exportLicence()
        {
            return ssL.exportLicenceDetails(sLockKey);
        }
    }
}

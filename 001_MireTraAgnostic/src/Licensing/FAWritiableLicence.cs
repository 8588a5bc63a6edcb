/*
 * Keeps a licence's expiry, check schedule, authentication string and offline flag, and serialises
 * them as a "**"-separated string encrypted with a caller-supplied key. Days are counted from
 * DateTime tick zero. A new licence starts as an expired trial, and refreshDaily keeps any lapsed
 * expiry at ten days before today.
 */
using System;
using System.Security;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Licensing
{
    public class FAWritiableLicence : FAEncryptionSalter {
        /// <summary>
        /// Day numbers counted from DateTime tick zero; iDayOfNextCheck and iDayOfNextFullCheck are
        /// stored and serialised but used in no calculation here.
        /// </summary>
        int iDayOfExiry = 0;
        int iDayOfNextCheck = 1;
        int iDayOfNextFullCheck = 30;

        string sAuthenticate = "";
        bool bOffline = false;

        public FAWritiableLicence(SecureString sProd) : base(sProd) {
            setTrial();
        }

        public string exportDetails(string sKey) {
            // Field order must match importDetails, and sAuthenticate must not contain "**" or
            // parsing splits it.
            string s = iDayOfExiry.ToString();
            s += "**";
            s += iDayOfNextCheck.ToString();
            s += "**";
            s += iDayOfNextFullCheck.ToString();
            s += "**";
            s += sAuthenticate;
            s += "**";
            s += bOffline.ToString();
            return FASecurityFunctions.encryptStringWithPassword(s, sKey);
        }

        public void importDetails(string s, string sKey) {
            s = FASecurityFunctions.decryptStringWithPassword(s, sKey);
            setDayOfExpiry(int.Parse(s.Substring(0, s.IndexOf("**"))));
            s = s.Substring(s.IndexOf("**") + 2);
            setDayOfNextCheck(int.Parse(s.Substring(0, s.IndexOf("**"))));
            s = s.Substring(s.IndexOf("**") + 2);
            iDayOfNextFullCheck = int.Parse(s.Substring(0, s.IndexOf("**")));
            s = s.Substring(s.IndexOf("**") + 2);
            setAuthentication(s.Substring(0, s.IndexOf("**")));
            s = s.Substring(s.IndexOf("**") + 2);
            // The offline flag is the last field and has no trailing separator, so the remainder
            // is parsed whole.
            bOffline = bool.Parse(s);
        }

        protected void setCountDownFullCheck(int iDays) {
            iDayOfNextFullCheck = iDays;
        }

        protected void setAuthentication(string s) {
            sAuthenticate = s;
        }

        public string getAuthentication() {
            return sAuthenticate;
        }

        protected int getDayOfExpiry() {
            return iDayOfExiry;
        }

        /// <summary>
        /// The long overload takes ticks and the int overload takes days, so an int argument such
        /// as 1 means day 1.
        /// </summary>
        protected void setDayOfExpiry(long i) {
            iDayOfExiry = daysFromTicks(i);
        }

        protected void setDayOfExpiry(int i) {
            iDayOfExiry = i;
        }

        protected int getDayOfNextCheck() {
            return iDayOfNextCheck;
        }

        protected int getDayOfNextFullCheck() {
            return iDayOfNextFullCheck;
        }

        /// <summary>
        /// Refreshes the expiry and returns the day of expiry encrypted with a key derived from sKey
        /// </summary>
        /// <returns>The encrypted day of expiry</returns>
        public string checkDaysOfOperation(string sKey) {
            refreshDaily();
            // Refreshes first so a lapsed expiry is reported as the trial day; the password is the
            // SHA-256 text of the key plus the salt.
            return FASecurityFunctions.encryptStringWithPassword(getDayOfExpiry().ToString(), FASecurityFunctions.stringToSHA256String_Unicode(sKey + FASecurityFunctions.SecureStringToString(getSalt())));
        }

        public DateTime getDateOfExpiry() {
            refreshDaily(); TimeSpan ts = new TimeSpan(getDayOfExpiry(), 0, 0, 0);
            // Example: day 10 gives DateTime tick zero plus ten days.
            return new DateTime(0).AddDays(ts.TotalDays);
        }

        protected void setDayOfNextCheck(int d) {
            iDayOfNextCheck = d;
        }

        protected void setTrial() {
            // Truncates today's day count before subtracting 10, so the trial expired ten whole
            // days ago.
            int d = (int)new TimeSpan(DateTime.UtcNow.Ticks).TotalDays - 10;
            setDayOfExpiry(d);
        }

        protected void refreshDaily() {
            int i = daysFromTicks(DateTime.UtcNow.Ticks);

            // Once expiry is before today it is reset to today minus 10, so a lapsed licence stays
            // lapsed.
            if (getDayOfExpiry() < i)
                setTrial();
        }

        protected int daysFromTicks(long t) {
            // A day is 864,000,000,000 ticks, so 1,728,000,000,000 ticks give 2; partial days are
            // dropped.
            return (int)TimeSpan.FromTicks(t).TotalDays;
        }
    }
}

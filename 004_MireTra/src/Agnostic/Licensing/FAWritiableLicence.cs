/*
 * Licence base that stores its expiry and next-check days as day counts since DateTime's zero
 * point. It writes them, with the authentication text and offline flag, into one "**"-separated
 * string encrypted with a caller's key, and parses that string back in the same order. Reading the
 * expiry through checkDaysOfOperation or getDateOfExpiry first calls refreshDaily, which switches
 * to trial values once the stored day has passed.
 */
using System;
using MireTra.Agnostic.Security;
using System.Security;

#pragma warning disable CS1591 

namespace MireTra.Agnostic.Licensing
{
    public class FAWritiableLicence : FAEncryptionSalter{

		int iDayOfExiry;

		bool bOffline;

        int iDayOfNextLittleCheck = 2;
		int iDayOfNextFullCheck = 15;
		string sAuthenticate = "";
        public FAWritiableLicence(SecureString sProd) : base(sProd){}
		

        /// <summary>
        /// Fields are written in this order: expiry, little check, full check, authentication,
        /// offline. importDetails splits at each "**" in the same order, so the authentication text
        /// must not contain "**".
        /// </summary>
        public string exportDetails(string sKey){
			string s = iDayOfExiry.ToString();
			s += "**";
			s += iDayOfNextLittleCheck.ToString();
			s += "**";
			s += iDayOfNextFullCheck.ToString();
			s += "**";
			s += sAuthenticate;
			s += "**";
			s += bOffline.ToString();
			return FASecurityFunctions.encryptStringWithPassword(s, sKey);
		}
		public void importDetails(string s, string sKey){
			s = FASecurityFunctions.decryptStringWithPassword(s, sKey);
			setDayOfExpiry(Int32.Parse(s.Substring(0, s.IndexOf("**"))));

			s = s.Substring(s.IndexOf("**") + 2);
			// This value is the little check day and the next one is the full check day. Passing
			// them to setAuthentication as (iLittleCheck, iFirstCheck) puts each back into its own
			// field.
			int iFirstCheck = Int32.Parse(s.Substring(0, s.IndexOf("**")));
			s = s.Substring(s.IndexOf("**") + 2);
			int iLittleCheck = Int32.Parse(s.Substring(0, s.IndexOf("**")));

			s = s.Substring(s.IndexOf("**") + 2);
			setAuthentication(s.Substring(0, s.IndexOf("**")), iLittleCheck, iFirstCheck);

			s = s.Substring(s.IndexOf("**") + 2);
			// Only the text after the last split remains, and Boolean.Parse expects the "True" or
			// "False" written by bOffline.ToString().
			bOffline = Boolean.Parse(s);
		}
		protected void setAuthentication(string s, int iF, int iL){
			iDayOfNextFullCheck = iF;
			iDayOfNextLittleCheck = iL;
			sAuthenticate = s;
		}
		public string getAuthentication(){
			return sAuthenticate;
		}
		
		protected int getDayOfExpiry(){
			return iDayOfExiry;
		}
		protected void setDayOfExpiry(int i){
			iDayOfExiry = i;
		}
		protected int getDayOfNextLittleCheck(){
			return iDayOfNextLittleCheck;
		}
		protected int getDayOfNextFullCheck(){
			return iDayOfNextFullCheck;
		}
		public string checkDaysOfOperation(string sKey){
		    refreshDaily();
			// Encrypts the expiry day number with a SHA-256 string of the key joined to the salt,
			// so reading it back needs both.
			return FASecurityFunctions.encryptStringWithPassword(getDayOfExpiry().ToString(), FASecurityFunctions.stringToSHA256String_Unicode(sKey + FASecurityFunctions.SecureStringToString(getSalt())));
		}
		public DateTime getDateOfExpiry(){
			refreshDaily();
			TimeSpan ts = new TimeSpan(getDayOfExpiry(),0,0,0);
			// Turns the day count back into a date counted from DateTime's zero point, so a count
			// of 0 gives DateTime.MinValue.
			return new DateTime(0).AddDays(ts.TotalDays);
		}
		protected void setTrial(){
			DateTime dtLocal = DateTime.UtcNow;
			TimeSpan ts;
			ts = new TimeSpan(dtLocal.Ticks);

			// Both sides are whole days since DateTime's zero point. When refreshDaily calls this,
			// the stored day is already behind today, so i is at most zero and the else branch
			// sets expiry to ten days ago. That keeps it in the past, so the next refreshDaily
			// runs setTrial again.
			int i = getDayOfExpiry() - (int)ts.TotalDays;
			if(i > 0){
				setDayOfExpiry((int)i / 2);
			}else{
				setDayOfExpiry(((int)ts.TotalDays - 10));
			}

			// Clears the authentication text, sets the full check to tomorrow's day of the month
			// (1 to 31) and sets the little check to 1.
			setAuthentication("", DateTime.UtcNow.AddDays(1.0).Day, 1);
		}
		protected void refreshDaily()
		{
			TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks);
			
			// Compares the whole-day expiry with today's fractional day count from
			// DateTime.UtcNow.
			if( getDayOfExpiry() < ts.TotalDays ){
				setTrial();
			}
		}
	}
}

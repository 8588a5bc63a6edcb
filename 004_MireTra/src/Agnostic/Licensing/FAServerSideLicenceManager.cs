/*
 * Holds one FAServerSideLicence at a time and forwards every call to it. loadlicence or
 * importLicence must run first, because the other methods use ssL directly. Both entry points
 * replace any licence already held and remember the lock key, which saveLicence and exportLicence
 * reuse later. The path stored at load time is where saveLicence writes back.
 */
using System;
using MireTra.Agnostic.Security;
using System.Security;
using MireTra.Agnostic.Net;
using MireTra.Agnostic.Error;


#pragma warning disable CS1591 

namespace MireTra.Agnostic.Licensing
{
	public class FAServerSideLicenceManager{
		FAServerSideLicence ssL;
		string sLicPath = "";
		SecureString sLockKey;
		public void loadlicence(string sPath, SecureString sProd, SecureString sSalt, SecureString sKey){
			if(ssL != null){ ssL = null; }
			sLockKey = sKey;
			sLicPath = sPath;
			// The licence is built fresh from the product and salt before its details are read
			// with the lock key.
			ssL = new FAServerSideLicence(sProd, sSalt, true);
			ssL.loadLicenceDetails(sPath, sKey);
		}
		public void importLicence(string sContent, SecureString sProd, SecureString sSalt, SecureString sKey){
			if(ssL != null){ ssL = null; }
			sLockKey = sKey;
			// Imported content has no file behind it, so the path is cleared. A later saveLicence
			// passes this empty path on to saveLicenceDetails.
			sLicPath = "";
			ssL = new FAServerSideLicence(sProd, sSalt, true);
			ssL.importRawDetails(sContent, sKey);
		}
		public void deactivate(){
			ssL.deactivate();
		}
		public string getAuthentication(){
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
		public string getRegisteredEmail(){
			return ssL.getEmail();
		}
		public DateTime getExpiry()
		{
			return ssL.getDateOfExpiry();
		}

		public void setLicenceExpiry(DateTime dt){
			ssL.setExpiry(dt);
		}

		public string[] getDigitalPrintsAsArray(){
			return ssL.getDigitalPrintsAsArray();
		}
		public string getDigitalPrints(){
			return ssL.getDigitalPrints();
		}
		public void saveLicence(){
			ssL.saveLicenceDetails(sLicPath, sLockKey);
		}
		public string exportLicence(){
			return ssL.exportLicenceDetails(sLockKey);
		}
	}
}

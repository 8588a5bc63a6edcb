/*
 * Keeps a static, lock-guarded list of short-lived generated passwords, each recalled by a key.
 * Every public call first rebuilds the list without expired entries and then looks up the first
 * entry whose key matches. getNewPassword refuses to replace a live key unless asked, returning ""
 * instead. getPassword returns "" for an unknown or expired key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Security
{
	public class FATemporaryPasswordManager
	{
		static List<FATemporaryPassword> pList = new List<FATemporaryPassword>();
		static readonly object pLock = new object();

		public static void clearExpiredPasswords()
		{
			// Entering pLock again from getNewPassword or getPassword works because lock is
			// reentrant on the same thread.
			lock(pLock)
			{
				FATemporaryPassword[] p = pList.ToArray();
				int iCount = p.Length;
				pList.Clear();
				for(int iTemp = 0; iTemp < iCount; iTemp++)
				{
					if(!p[iTemp].isExpired())
						addPassword(p[iTemp]);
				}
			}
		}
		private static void addPassword(FATemporaryPassword p)
		{
			pList.Add(p);
		}

		public static string getNewPassword(string sKey, int iSeconds = 30, int iLength = 15, bool bReplaceIfExists = false)
		{
			lock(pLock)
			{
				clearExpiredPasswords();
				int iIndex = getIndexOf(sKey);
				if(iIndex > -1)
				{
					if(bReplaceIfExists)
						pList.RemoveAt(iIndex);
					else
						return "";
				}
				FATemporaryPassword p = new FATemporaryPassword(sKey, iSeconds, iLength);
				pList.Add(p);
				// A negative iSeconds creates an entry that is already expired, so this returns
				// "".
				return p.getPassword(sKey);
			}
		}

		public static string getPassword(string sKey)
		{
			lock(pLock)
			{
				clearExpiredPasswords();
				int iIndex = getIndexOf(sKey);
				if(iIndex > -1)
					return pList[iIndex].getPassword(sKey);
				return "";
			}
		}

		private static int getIndexOf(string sKey)
		{
			int iCount = pList.Count;
			for(int iTemp = 0; iTemp < iCount; iTemp++)
			{
				if(pList[iTemp].isKeyMatch(sKey))
					return iTemp;
			}
			return -1;
		}
	}

	public class FATemporaryPassword
	{
		private DateTime dtExpiry;
		private string sPassword;
		private string sKey;

		public FATemporaryPassword(string sRecallKey, int iSeconds = 30, int iLength = 15)
		{
			setKey(sRecallKey);
			setExpiry(iSeconds);
			setPassword(iLength);
		}

		private void setKey(string k)
		{
			sKey = k;
		}
		public bool isKeyMatch(string k)
		{
			return k == sKey;
		}
		public string getPassword(string sKey)
		{
			if(!isKeyMatch(sKey) || isExpired())
				return "";
			return sPassword;
		}
		public bool isExpired()
		{
			// Expiry is set and compared in UTC, so local time-zone or daylight-saving shifts do
			// not move it.
			return dtExpiry < DateTime.UtcNow;
		}
		private void setExpiry(int iSec)
		{
			dtExpiry = DateTime.UtcNow.AddSeconds(iSec);
		}
		private void setPassword(int iLen)
		{
			sPassword = FASecurityFunctions.getSemiRandomAlpha(iLen);
		}
	}
}

/*
 * Issues short-lived random passwords keyed by a string and keeps them in one static list shared
 * across the process. Each public manager method holds a single lock, purges expired entries, and
 * then looks up the key, so a key has at most one entry. Each FATemporaryPassword fixes its UTC
 * expiry when created and hands out its password only for a matching key before that time.
 */
using System;
using System.Collections.Generic;

namespace MireTra.Agnostic.Security
{
    public class FATemporaryPasswordManager
    {
        private static List<FATemporaryPassword> pList = new List<FATemporaryPassword>();
        private static readonly object pLock = new object();

        public static void clearExpiredPasswords()
        {
            // The lock is reentrant, so calls from getNewPassword and getPassword, which already
            // hold it, go straight through.
            lock (pLock)
            {
                // Rebuilds the list from a snapshot, keeping only unexpired entries in their
                // original order.
                FATemporaryPassword[] arrP = FATemporaryPasswordManager.pList.ToArray();
                int iLength = arrP.Length;
                pList.Clear();
                for (int i = 0; i < iLength; i++)
                {
                    if (!(arrP[i].isExpired()))
                    {
                        FATemporaryPasswordManager.addPassword(arrP[i]);
                    }
                }
            }
        }

        private static void addPassword(FATemporaryPassword p)
        {
            pList.Add(p);
        }

        /// <summary>
        /// Creates a new temporary password for the key
        /// </summary>
        public static String getNewPassword(String sKey, int iSeconds = 30, int iLength = 15, bool bReplaceIfExists = false)
        {
            lock (pLock)
            {
                clearExpiredPasswords();

                // check to see if we have a password for this key already
                int iIndexOf = getIndexOf(sKey);
                if (iIndexOf > -1)
                {
                    if (bReplaceIfExists)
                    {
                        FATemporaryPasswordManager.pList.RemoveAt(iIndexOf);
                    }
                    else
                    {
                        // A live password for the key is replaced only when bReplaceIfExists is
                        // set; otherwise the caller gets "".
                        return "";
                    }
                }

                FATemporaryPassword fa = new FATemporaryPassword(sKey, iSeconds, iLength);
                FATemporaryPasswordManager.pList.Add(fa);

                // The password is read back through the expiry check. With iSeconds at 0 or below,
                // the expiry is already now or past, so this may return "".
                return fa.getPassword(sKey);
            }
        }

        /// <summary>
        /// Returns the temporary password for the key if it has not expired
        /// </summary>
        public static String getPassword(String sKey)
        {
            lock (pLock)
            {
                clearExpiredPasswords();

                // check to see if we have a password for this key already
                int iIndexOf = getIndexOf(sKey);

                // A key that is missing or has expired gives "".
                return ((iIndexOf > -1) ? FATemporaryPasswordManager.pList[iIndexOf].getPassword(sKey) : "");
            }
        }

        private static int getIndexOf(String sKey)
        {
            int iKeys = pList.Count;
            for (int i = 0; i < iKeys; i++)
            {
                if (FATemporaryPasswordManager.pList[i].isKeyMatch(sKey))
                {
                    return i;
                }
            }

            return -1;
        }
    }
    public class FATemporaryPassword
    {
        private DateTime dtExpiry;
        private String sPassword;
        private String sKey;

        public FATemporaryPassword(String sRecallKey, int iSeconds = 30, int iLength = 15)
        {
            this.setKey(sRecallKey);
            this.setExpiry(iSeconds);
            this.setPassword(iLength);
        }

        private void setKey(String k)
        {
            sKey = k;
        }

        public bool isKeyMatch(String k)
        {
            return k == sKey;
        }

        public String getPassword(String sKey)
        {
            // Both conditions must hold, a matching key and no expiry yet; otherwise the result is
            // "".
            return ((isKeyMatch(sKey) && !isExpired()) ? sPassword : "");
        }

        /// <summary>
        /// everything is UTC cos we're not going to rely on DST stuff
        /// </summary>
        /// <returns></returns>
        public bool isExpired()
        {
            // Only a time strictly after the expiry counts as expired. For a 30-second password,
            // exactly 30 seconds after creation it is still valid.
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

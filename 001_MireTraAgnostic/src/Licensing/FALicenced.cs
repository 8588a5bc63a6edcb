using System;
using System.Linq;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Error;
using System.Security;

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// This provides a shared static interface for checking if features are licenced.
    /// It creates an FAClientSideLicence for each win service that interrogates the 
    /// licence
    /// </summary>
    public static class FALicenced
    {

        /// <summary>
        /// contains private credential information, there is a public function that serialises the data for client side so this
        /// can remain private.
        /// </summary>
        private static FACredentials faCreds = null;

        /// <summary>
        /// Assigned only by loadLicence. Every public member except establish and setCredentials
        /// dereferences it, so loadLicence must run first.
        /// </summary>
        private static FAClientSideLicence faLic;

        //The Product Key
        private static object pC;

        //The fixed value from the Licencing Server
        private static object oC;

        //Date of last check
        private static DateTime dtLast;

        private static bool bChecking = false;

        private static FALicenceStatus lLast = FALicenceStatus.CHECKING;

        /// <summary>
        /// Provide a static reference class for members to call staticly
        /// </summary>
        /// <param name="p">The Product Key</param>
        /// <param name="o">A Fixed value from the Licencing Server</param>
        public static void establish(object p, object o)
        {
            // Both are stored as object and later cast to SecureString. Any other type throws
            // InvalidCastException at that cast.
            pC = p;
            oC = o;

            //Set this to something so it passes and can be checked before we hit the net
            dtLast = DateTime.UtcNow.Subtract(new TimeSpan(2, 0, 0, 0));

        }

        /// <summary>
        /// Required to be called to set the current client's credentials
        /// </summary>
        /// <param name="sEmail"></param>
        private static void setEmail(string sEmail)
        {
            // faCreds must already exist. setCredentials creates it just before calling this.
            faCreds.setEmail(sEmail);
        }

        /// <summary>
        /// Required to be called to set the current client's credentials
        /// </summary>
        /// <param name="sPass"></param>
        private static void setPassword(SecureString sPass)
        {
            faCreds.setPass(sPass);
        }

        /// <summary>
        /// Get the message contained in the Licence, this may be populated with the licence expiry date
        /// or the remote licence hash is out of sync error
        /// </summary>
        /// <returns></returns>
        public static string getLicenceMessage()
        {
            return faLic.getServerMessage();
        }

        /// <summary>
        /// Retrieve the licence status of the local licence  Unlicenced, Recheck, Checking, Licenced
        /// </summary>
        /// <returns></returns>
        public static string getLicenceStatus()
        {
            return faLic.getLicenceStatus().ToString();

        }

        /// <summary>
        /// Get a string representation of the path to the licence folder
        /// </summary>
        /// <returns></returns>
        private static string getLicFolderPath()
        {
            string sPath = FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName());
            return FAFileFunctions.appendSubPaths(sPath, Languages.getTextLower(LANG.func_noun_lic));
        }

        public static void activateLicence()
        {
            faLic.activateLic();
        }

        public static void deactivateLicence()
        {
            faLic.deactivateLic();
        }

        /// <summary>
        /// Check for access to a licenced feature
        /// </summary>
        /// <returns></returns>
        public static bool checkLicence()
        {
            bool bResult = false;
            bool bReleaseFlag = false;

            //If another caller is already checking, return the last known status
            if (!bChecking)
            {
                bChecking = true;
                // Only LICENCED is honoured from this cached value. A caller arriving mid-check
                // does not get the allowance for CHECKING with an authentication.
                lLast = faLic.getLicenceStatus();
                
                //If Day changed, refresh timer
                if ((dtLast.Day != DateTime.UtcNow.Day) && (lLast != FALicenceStatus.CHECKING))
                {
                    // Compares day of month only. The same day number in a different month counts
                    // as unchanged.
                    dtLast = DateTime.UtcNow;
                }

                //A licence that is being checked but has an authentication is treated as licenced
                bResult = (faLic.getLicenceStatus() == FALicenceStatus.LICENCED || 
                    ((faLic.getAuthentication() != "") && (faLic.getLicenceStatus() == FALicenceStatus.CHECKING)));

                bReleaseFlag = true;
            }
            else
                bResult = (lLast == FALicenceStatus.LICENCED);

            // The flag is released only by the caller that set it.
            if (bReleaseFlag)
                bChecking = false;

            return bResult;

        }

        /// <summary>
        /// Save them to disk, for the client to load at a later date
        /// </summary>
        private static void saveCreds()
        {
            // Same path that loadCredentials reads. The two must stay in step.
            faCreds.saveCredentialsToFile(getLicFolderPath() + "cred");

        }

        private static FACredentials getCredentials()
        {
            return faCreds;
        }

        /// <summary>
        /// Set the licencing system's credentials and save them to disk
        /// </summary>
        /// <param name="sEmail"></param>
        /// <param name="sPass"></param>
        public static void setCredentials(string sEmail, SecureString sPass)
        {
            // Always a fresh FACredentials built from oC. Earlier credentials are discarded, not
            // merged.
            if (faCreds != null) faCreds = null;

            //create the credentials with the shared secret
            faCreds = new FACredentials((SecureString)oC);
            //set the credentials in this object, ready to save
            setEmail(sEmail);
            // Email and password must both be set before saveCreds writes the file.
            setPassword(sPass);

            //Save them, ready to re-create
            saveCreds();
        }

        public static void setLicenceData(string s)
        {
            faLic.importRawDetails(s, faCreds.getSecurePass());
        }

        public static string getLicenceData()
        {
            return faLic.exportLicenceDetails(faCreds.getSecurePass());
        }

        //Return the email address stored in the licence
        public static string getLicenceEmail()
        {
            return faLic.getEmail();
        }



        public static string getLicenceExpiry()
        {
            return faLic.getDateOfExpiry().ToString();
        }

        private static bool loadCredentials()
        {

            //attempt to load credentials - we need these to load a licence
            string fPath = getLicFolderPath() + "cred";

            // A missing file returns false. loadLicence then returns early and leaves faLic as it
            // was.
            if (System.IO.File.Exists(fPath))
            {

                try
                {

                    //Do this first, so we get the right credentials to load a licence

                    if (faCreds != null)
                        faCreds = null;

                    //create the credentials with the shared secret
                    faCreds = new FACredentials((SecureString)oC);

                    faCreds.loadCredentialsFromFile(fPath);

                    return true;
                }
                catch
                {
                    // Any load failure is reported as FAError_CredentialsInvalid, and the
                    // underlying exception is not kept.
                    throw new FAError_CredentialsInvalid();

                }
            }
            else
                return false;
        }
        /// <summary>
        /// Load the FAClientSideLicence from the default location
        /// </summary>
        public static void loadLicence()
        {
            // Credentials are loaded only once. Later calls reuse faCreds even if the file has
            // changed.
            if (faCreds == null)
            {
                if (!loadCredentials())
                {
                    return;
                }
            }

            if (faLic != null)
                faLic = null;

            //Then load the licence
            string fPath = getLicFolderPath() + "lic";

            if (System.IO.File.Exists(fPath))
            {


                try
                {
                    // An existing licence file is decrypted with the stored password, so a wrong
                    // password surfaces as FAError_CredentialsInvalid.
                    faLic = new FAClientSideLicence((SecureString)pC, (SecureString)oC, true);

                    faLic.loadLicenceDetails(fPath, faCreds.getSecurePass());
                }
                catch
                {
                    throw new FAError_CredentialsInvalid();
                }
            }
            else
            {

                try
                {
                    // With no file, the licence holds only the credentials, which activation later
                    // sends to the server.
                    faLic = new FAClientSideLicence((SecureString)pC, (SecureString)oC);
                    faLic.setCredentials(faCreds);
                }
                catch
                {
                    throw new FAError_CredentialsInvalid();
                }
            }
        }
    }
}

/*
 * Static gateway to licence state. It owns the one shared credentials object and the one
 * client-side licence object, reads and writes them as the "cred" and "lic" files in a per-service
 * licence folder, and answers checkLicence for the rest of the program. establish must run first,
 * because the two objects it stores are cast to SecureString whenever credentials or a licence
 * object are built. loadLicence, or doReload, creates faLic, and most other public members
 * dereference it without a null check. checkLicence calls the licence's check when the UTC day
 * changes or the status asks for a recheck.
 */
using System;
using System.IO;
using System.Security;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Branding;

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Usage statement:
    /// if (FALicenced.checkLicence())
    /// {
    ///  ... continue ... else Die!
    /// }
    /// </summary>
    public static class FALicenced
    {
        private static FACredentials faCreds = null;
        private static FAClientSideLicence faLic;
        /// <summary>
        /// Set while checkLicence is running, so a nested call answers from lLast instead of
        /// checking again.
        /// </summary>
        private static Boolean bChecking = false;  // recursion stopper
        /// <summary>
        /// Holds the last status read by checkLicence. doReload sets it to LOADING, and to ERROR if
        /// the reload fails.
        /// </summary>
        private static FALicenceStatus lLast = FALicenceStatus.CHECKING;
        private static string sSavePath = "";
        private static object pC;
        private static object oC;
        /// <summary>
        /// establish sets this two days back so the first checkLicence sees a different day and
        /// runs a check, unless the status is CHECKING.
        /// </summary>
        private static DateTime dtLast;

        public static void establish(object p, object o)
        {
            pC = p;
            oC = o;
            dtLast = DateTime.UtcNow.Subtract(new TimeSpan(2, 0, 0, 0));
        }

        private static void setEmail(String sEmail)
        {
            FALicenced.faCreds.setEmail(sEmail);
        }

        private static void setPassword(SecureString sPass)
        {
            FALicenced.faCreds.setPass(sPass);
        }

        public static bool isReady()
        {
            // Ready only means a licence object exists. It says nothing about whether the licence
            // is valid.
            return !(FALicenced.faLic == null);
        }

        public static String getLicenceMessage()
        {
            if (faLic != null)
            {
                return faLic.getServerMessage();
            }
            else
            {
                return "";
            }
        }

        public static string getLicenceStatus()
        {
            if (faLic != null)
            {
                return faLic.getLicenceStatus().ToString();
            }
            else
            {
                // Before any licence object exists this returns the text "Loaded" rather than an
                // enum name.
                return "Loaded";
            }
        }

        public static FALicenceStatus getLicenceStatusE()
        {
            // Unlike getLicenceStatus there is no null guard here. Both internal callers reach
            // this only after faLic has been used or checked.
            return faLic.getLicenceStatus();
        }

        private static String getLicFolderPath()
        {
            // lazy load the save path
            if (FALicenced.sSavePath == "")
            {
                // The folder is resolved once and cached. Callers add file names by plain
                // concatenation ("lic", "cred") onto the cached path.
                String s = FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName());
                FALicenced.sSavePath = FAFileFunctions.appendSubPaths(s, new String[] { Languages.getTextLower(LANG.func_noun_lic) });
            }
            return FALicenced.sSavePath;
        }

        public static void activateLicence()
        {
            // The current credentials are pushed to the licence before each activate or
            // deactivate, so it always uses the latest set from setCredentials.
            faLic.setCredentials(faCreds);
            faLic.activateLic();
        }

        public static void deactivateLicence()
        {
            faLic.setCredentials(faCreds);
            faLic.deactivateLic();
        }

        public static void setServerAddress(String s)
        {
            FAClientSideLicence.setServerAddress(s);
        }

        public static Boolean exists()
        {
            string licPath = FALicenced.getLicFolderPath();
            string sFile = licPath + "lic";
            return System.IO.File.Exists(sFile);
        }

        /// <summary>
        /// We need a means to force a full reload since the Settings could have changed
        /// by, for instance, deleting the licence from the TaskBar
        /// </summary>
        public static void doReload()
        {
            // Does nothing unless a licence is loaded and its reload() returns true.
            if (faLic != null && faLic.reload())
            {
                try
                {
                    String s = "";
                    // if checking is in its initial stage, exists but never
                    // checked then retain the message
                    if (FALicenced.getLicenceStatusE() == FALicenceStatus.ERROR)
                    {
                        // If the status is ERROR and the licence file is now gone, the current
                        // server message is saved. It is put back after loadLicence rebuilds
                        // faLic, so the error text survives the reload.
                        string licPath = FALicenced.getLicFolderPath();
                        string sFile = licPath + "lic";

                        // the licence has existed but not been checked
                        // we also need to check if it has been deleted
                        // if not then retain the licence message
                        if (!System.IO.File.Exists(sFile))
                        {
                            s = FALicenced.getLicenceMessage();
                        }
                    }
                    FALicenced.lLast = FALicenceStatus.LOADING;
                    // Passing true means recovering from an unreadable licence file still ends in
                    // FAError_CredentialsInvalid. The catch below then records ERROR.
                    FALicenced.loadLicence(true);
                    if (s != "")
                    {
                        faLic.setServerMessage(s);
                    }
                }
                catch (Exception ex)
                {
                    FALicenced.lLast = FALicenceStatus.ERROR;
                    throw ex;
                }
            }
        }

        public static Boolean checkLicence()
        {
            Boolean bCheck = false;
            Boolean bResetCheck = false;

            try
            {
                // A nested call made during a check skips the check and reports whether the last
                // status read was LICENCED.
                if (!FALicenced.bChecking)
                {
                    FALicenced.bChecking = true;

                    try
                    {
                        // A missing licence object shows up here as NullReferenceException and
                        // becomes FAError_LicenceNull. The outer catch then wraps it, and
                        // bResetCheck makes sure the flag is still cleared.
                        FALicenced.lLast = FALicenced.faLic.getLicenceStatus();
                    }
                    catch (NullReferenceException)
                    {
                        bResetCheck = true;
                        throw new FAError_LicenceNull();
                    }
                    // Only the day-of-month numbers are compared. Any change in that number
                    // triggers a check unless the last status is CHECKING, and a RECHECK status
                    // always triggers one.
                    if ((FALicenced.dtLast.Day != DateTime.UtcNow.Day && FALicenced.lLast != FALicenceStatus.CHECKING) || FALicenced.getLicenceStatusE() == FALicenceStatus.RECHECK)
                    {
                        FALicenced.faLic.check();
                        FALicenced.dtLast = DateTime.UtcNow;
                    }
                    // Counts as licensed when the status is LICENCED, or when it is CHECKING and a
                    // non-empty authentication value exists.
                    bCheck = FALicenced.faLic.getLicenceStatus() == FALicenceStatus.LICENCED || (FALicenced.faLic.getAuthentication() != "" && FALicenced.faLic.getLicenceStatus() == FALicenceStatus.CHECKING);
                    bResetCheck = true;
                }
                else
                {
                    bCheck = FALicenced.lLast == FALicenceStatus.LICENCED;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including FAError_LicenceNull, reaches callers as
                // FAError_LicenceCheck carrying the inner message and stack trace.
                throw new FAError_LicenceCheck(ex.Message, ex.StackTrace);
            }
            finally
            {
                // Only the call that set the flag clears it; a nested call never touches it.
                if (bResetCheck)
                {
                    FALicenced.bChecking = false;
                }
            }
            return bCheck;
        }

        private static void saveCreds()
        {
            faCreds.saveCredentialsToFile(getLicFolderPath() + "cred");
        }

        private static FACredentials getCredentials()
        {
            return FALicenced.faCreds;
        }

        public static void setCredentials(string sEmail, SecureString sPass)
        {
            // An empty or whitespace email, or an empty password, is rejected before any state
            // changes. A null email throws NullReferenceException from Trim.
            if (sEmail.Trim().Length == 0 || sPass.Length == 0)
            {
                throw new FAError_LicenceUserPassNull();
            }

            if (FALicenced.faCreds != null)
            {
                FALicenced.faCreds = null;
            }
            // Credentials are always rebuilt from scratch using the object given to establish. The
            // new set is then given to any loaded licence and written to the "cred" file.
            FALicenced.faCreds = new FACredentials((SecureString)FALicenced.oC);
            FALicenced.setEmail(sEmail);
            FALicenced.setPassword(sPass);
            if (faLic != null)
            {
                faLic.setCredentials(faCreds);
            }
            saveCreds();
        }

        /// <summary>
        /// Create a new licence with the contents of the textfile.  Contents should be validated by 
        /// the GUI that performs the operation otherwise exceptions willbe thrown
        /// </summary>
        /// <param name="s"></param>
        public static void setLicenceData(String s)
        {
            // Only the file is written and FAClientSideLicence is told to reload. The loaded faLic
            // object is not rebuilt here.
            FAFileFunctions.setTextContent((getLicFolderPath() + "lic"), s);
            FAClientSideLicence.setToReload();
        }

        public static String getLicenceData()
        {
            // Needs both a loaded licence and credentials, because export uses the stored
            // password.
            String s = faLic.exportLicenceDetails(faCreds.getSecurePass());
            return s;
        }

        public static String getLicenceEmail()
        {
            return faLic.getEmail();
        }

        public static String getLicenceExpiry()
        {
            return faLic.getDateOfExpiry().ToString();
        }

        /// <summary>
        /// Returns false when no credentials file exists. FAError_LicenceNull while reading deletes
        /// the file and returns false, or rethrows if the delete fails. Any other failure deletes
        /// the file and throws FAError_CredentialsInvalid.
        /// </summary>
        private static Boolean loadCredentials()
        {
            string sFile = getLicFolderPath() + "cred";
            if (System.IO.File.Exists(sFile))
            {
                try
                {
                    if (FALicenced.faCreds != null)
                    {
                        FALicenced.faCreds = null;
                    }
                    FALicenced.faCreds = new FACredentials((SecureString)FALicenced.oC);
                    FALicenced.faCreds.loadCredentialsFromFile(sFile);
                    return true;
                }
                catch (FAError_LicenceNull nrx)
                {
                    if (FAFileFunctions.deleteFile(sFile))
                    {
                        return false;
                    }
                    else
                    {
                        throw nrx;
                    }
                }
                catch
                {
                    FAFileFunctions.deleteFile(sFile);
                    throw new FAError_CredentialsInvalid();
                }
            }
            else
            {
                return false;
            }
        }

        public static void loadLicence(Boolean bThrowOnRecovery = false)
        {
            // make sure there are credentials to load
            if (FALicenced.faCreds == null && !FALicenced.loadCredentials())
            {
                // With no credentials in memory or on disk, fixed placeholder credentials are set.
                // setCredentials also saves them, so later loads find the cred file.
                FALicenced.setCredentials("UnlicencedUser", FASecurityFunctions.charArrayToSecureString("NotMuchOfAPassword".ToCharArray()));
            }

            if (FALicenced.faLic != null)
            {
                FALicenced.faLic = null;
            }
            
            string licPath = FALicenced.getLicFolderPath();
            string sFile = licPath + "lic";

            if (System.IO.File.Exists(sFile))
            {
                try
                {
                    // The third argument, true, is passed only on this path, where an existing
                    // licence file is read.
                    faLic = new FAClientSideLicence((SecureString)pC, (SecureString)oC, true);
                    faLic.loadLicenceDetails(sFile, faCreds.getSecurePass());
                }
                catch (NullReferenceException nrx)
                {
                    // remove the unreadable licence and start afresh
                    if (FAFileFunctions.deleteFile(sFile))
                    {
                        // After an unreadable licence file is deleted, an empty licence with the
                        // current credentials takes its place. With bThrowOnRecovery the rethrow
                        // is caught just below and reported as FAError_CredentialsInvalid. If the
                        // delete fails, the original exception goes to the caller.
                        try
                        {
                            faLic = new FAClientSideLicence((SecureString)pC, (SecureString)oC);
                            faLic.setCredentials(FALicenced.faCreds);
                            if (bThrowOnRecovery)
                            {
                                throw nrx;
                            }
                            // want this to fall through here
                        }
                        catch
                        {
                            throw new FAError_CredentialsInvalid();
                        }
                    }
                    else
                    {
                        throw nrx;
                    }
                }
                catch
                {
                    // Any other failure while reading the file, other than NullReferenceException,
                    // becomes FAError_CredentialsInvalid.
                    throw new FAError_CredentialsInvalid();
                }
            }
            else
            {
                try
                {
                    faLic = new FAClientSideLicence((SecureString)pC, (SecureString)oC);
                    faLic.setCredentials(faCreds);
                }
                catch
                {
                    throw new FAError_CredentialsInvalid();
                }
            }
            // Every path that returns normally leaves faLic set, and points it at the same "lic"
            // file for saving.
            faLic.setSavePath(sFile);
        }
    }
}

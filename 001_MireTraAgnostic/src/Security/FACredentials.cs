using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.IO;

using MireTra.Agnostic.File;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Licensing;

//this is an agnostic class
//uses no windows specific calls to an OS functions.

namespace MireTra.Agnostic.Security
{
    /// <summary>
    /// Container class that assists with storing/retrieving encrypted recovery of credentials.
    /// </summary>
    public class FACredentials : FAEncryptionSalter
    {
        /// <summary>
        /// Length of the random prefix that comes before the email in the plain layout. Also the
        /// block size for hash padding.
        /// </summary>
        private const int iMagic = 83;

        private SecureString sSalt;

        private string sEmail = "";
        private string sEncryptedData = null;

        /// <summary>
        /// Class so save/restore encrypted credentials.  Shared salt sets the encryption/decryption on a 'per product' salt.
        /// </summary>
        /// <param name="salt">SecureString of machine specific product key.</param>
        public FACredentials(SecureString salt) : base(salt)
        {
            // Keeps the same SecureString that the base stores as its salt. It serves as the
            // product part of the key and as the salt in setPass.
            setProd(salt);
        }

        public FACredentials(SecureString sProduct, string sEncryptedCredentials, SecureString sKey) : base(sProduct)
        {
            setProd(sProduct);
            importDetails(sEncryptedCredentials, FASecurityFunctions.SecureStringToString(sKey));
        }
        
        /// <summary>
        /// Loads credentials from a configured xml diles
        /// </summary>
        /// <param name="sPath">The path to the filename to load.</param>
        public void loadCredentialsFromFile(string sPath)
        {
            string sExport = FAFileFunctions.getTextContent(sPath, -1);
            string sKey;

            // An empty read is treated as a failed open.
            if (sExport == "")
                throw new FAError_FileOpenError(sPath);

            FileInfo fiFileInfo = new FileInfo(sPath);
            // The key is the file's UTC last-write time as short date plus short time text. It
            // must match what saveCredentialsToFile set, so touching the file breaks decryption,
            // and the text depends on the current culture.
            sKey = fiFileInfo.LastWriteTimeUtc.ToShortDateString() + fiFileInfo.LastWriteTimeUtc.ToShortTimeString();

            importDetails(sExport, sKey);
        }

        /// <summary>
        /// Imports encrypted and decrypted credentials, given a proper encrypted base64 string plus shared key
        /// </summary>
        /// <param name="sEncrypt"></param>
        /// <param name="sKey"></param>
        public void importDetails(string sEncrypt, string sKey)
        {
            // The full key is the given key followed by the product text. Decrypted layout: iMagic
            // filler characters, email, "**", password, "**", then more filler.
            sEncrypt = FASecurityFunctions.decryptStringWithPassword(sEncrypt, sKey + FASecurityFunctions.SecureStringToString(getProd()));
            // iIndex is the email length. The email must not contain "**". If no "**" is found,
            // the length is negative and Substring throws ArgumentOutOfRangeException.
            int iIndex = sEncrypt.IndexOf("**") - iMagic;

            setEmail(sEncrypt.Substring(iMagic, iIndex));
            sEncrypt = sEncrypt.Substring(iMagic + iIndex + 2);
            
            setPass(sEncrypt.Substring(0, sEncrypt.IndexOf("**")));
        }

        /// <summary>
        /// Stores encrypted credentials to a specified path
        /// </summary>
        /// <param name="sPath">The path to the credentials file.</param>
        public void saveCredentialsToFile(string sPath)
        {
            validateEMPAS();

            // One timestamp serves as the key text and as the file's last-write time. The time is
            // set after writing, because writing would change it.
            DateTime dTime = DateTime.UtcNow;
            FAFileFunctions.setTextContent(sPath, exportDetails(dTime.ToShortDateString() + dTime.ToShortTimeString()));

            FileInfo fiFileInfo = new FileInfo(sPath);
            fiFileInfo.LastWriteTimeUtc = dTime;
        }

        /// <summary>
        /// Exports email and password as encrypted base64 string given a key.
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string exportDetails(string sKey)
        {
            validateEMPAS();

            string sExport = getEmail();

            // Plain layout before padding: email**password**.
            sExport += "**";
            sExport += getPass();
            sExport += "**";
            // Filler length comes from getHashPadding; e.g. a 40-character layout gives 83 × 3 =
            // 249. The layout goes in at offset 83 and the result is cut back to the filler
            // length. If getHash returns that length, the two spare blocks keep the whole layout
            // inside the cut.
            string sHash = getHash(getHashPadding(sExport.Length, iMagic, 2));
            int iMag = sHash.Length;

            sHash = sHash.Insert(iMagic, sExport);

            return FASecurityFunctions.encryptStringWithPassword(sHash.Substring(0, iMag), sKey + FASecurityFunctions.SecureStringToString(getProd()));
        }

        private void setProd(SecureString p)
        {
            sSalt = p;
        }

        private SecureString getProd()
        {
            return sSalt;
        }

        public void setEmail(string e)
        {
            sEmail = e;
        }

        /// <summary>
        /// Stores a SHA-256 of password, salt and email together, so the email must be set first.
        /// Changing the email later does not rehash.
        /// </summary>
        public void setPass(SecureString p)
        {
            validateEM();
            
            //pass + salt + email
            sEncryptedData = FASecurityFunctions.stringToSHA256String_Unicode(
                FASecurityFunctions.SecureStringToString(p)
                + FASecurityFunctions.SecureStringToString(getSalt())
                + getEmail());
        }

        /// <summary>
        /// Stores the value as given; importDetails restores the saved value this way.
        /// </summary>
        public void setPass(string p)
        {
            sEncryptedData = p;
        }
        public string getPass()
        {
            return sEncryptedData;
        }

        /// <summary>
        /// Returns the stored value, which is a hash when set through the SecureString overload.
        /// </summary>
        public SecureString getSecurePass()
        {
            return FASecurityFunctions.charArrayToSecureString(getPass().ToCharArray());
        }

        public string getEmail()
        {
            return sEmail;
        }

        protected void validateEM()
        {
            if ((null == getEmail()) && getEmail() == "")
                throw new FAError_ParamCannotBeEmpty("Email Address");
        }

        protected void validatePA()
        {
            if ((null == getPass()) && getPass() == "")
                throw new FAError_ParamCannotBeEmpty("Password");
        }

        public void validateEMPAS()
        {
            validateEM();
            validatePA();
        }
    }
}

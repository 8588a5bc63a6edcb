/*
 * Holds an email and a password hash for a product, and stores them encrypted as a string or in a
 * file. exportDetails embeds "email**pass**" at offset 83 of generated padding and encrypts the
 * result with a key plus the product text. importDetails decrypts with the same key and cuts the
 * two fields back out from that offset. The file methods use the file's UTC last-write time, as
 * short date and time text, as that key. Saving therefore sets the time, and loading works only
 * while the time is unchanged.
 */
using MireTra.Agnostic.File;
using MireTra.Agnostic.Security;
using System;
using System.IO;
using MireTra.Agnostic.Error;
using System.Security;
using MireTra.Agnostic.Extensions;

namespace MireTra.Agnostic.Security
{
    public class FACredentials : MireTra.Agnostic.Licensing.FAEncryptionSalter
    {
        /// <summary>
        /// The offset where the fields start. exportDetails and importDetails must agree on it.
        /// </summary>
        private const int iMagic = 83;
        private SecureString sSalt;
        private string sEncryptedData;
        private String sEmail = "";

        public FACredentials(SecureString salt)
            : base(salt)
        {
            setProd(salt);
        }

        public FACredentials(SecureString sProduct, string sEncryptedCredentials, SecureString sKey)
            : base(sProduct)
        {
            setProd(sProduct);
            importDetails(sEncryptedCredentials, sKey.SecureStringToString());
        }

        public void loadCredentialsFromFile(string sPath)
        {
            string sLic = sPath.getTextContent();
            if (sLic == "") 
            { 
                throw new FAError_FileOpenError(sPath); 
            }

            FileInfo fi = new FileInfo(sPath);
            // Rebuilds the key from the file's write time, the same way saveCredentialsToFile
            // built it.
            importDetails(sLic, fi.LastWriteTimeUtc.ToShortDateString() + fi.LastWriteTimeUtc.ToShortTimeString());
        }

        public void importDetails(string sEncrypt, string sKey)
        {
            sEncrypt = sEncrypt.decryptStringWithPassword(sKey + getProd().SecureStringToString());
            if (sEncrypt == null || sEncrypt == "")
            {
                throw new FAError_LicenceNull(); 
            }

            
            // Example: 83 filler characters, then "a@b**h**...". The first "**" is at 86, so
            // iIndex is 3 and the email is "a@b". The text from 88 is "h**...", so the pass is
            // "h".
            int iIndex =  sEncrypt.IndexOf("**") - iMagic;
            setEmail(sEncrypt.Substring(iMagic, iIndex));
            sEncrypt = sEncrypt.Substring(iMagic + iIndex + 2);

            setPass(sEncrypt.Substring(0, sEncrypt.IndexOf("**")));
        }


        public void saveCredentialsToFile(string sPath)
        {
            validateEMPAS();

            DateTime dtMoment = DateTime.UtcNow;
            sPath.setTextContent(exportDetails(dtMoment.ToShortDateString() + dtMoment.ToShortTimeString()));
            FileInfo fi = new FileInfo(sPath);
            // Sets the write time to the moment used in the key, so a later load derives the same
            // key.
            fi.LastWriteTimeUtc = dtMoment;
        }

        public string exportDetails(string sKey)
        {
            validateEMPAS();

            string sBetween = getEmail();
            sBetween += "**";
            sBetween += getPass();
            sBetween += "**";

            // Inserting at offset 83 pushes the end of the generated text right. Cutting back to
            // the original length keeps the size fixed, drops the tail, and leaves the fields at
            // offset 83.
            string sMagicHash = MireTra.Agnostic.Licensing.FAEncryptionSalter.getHash(MireTra.Agnostic.Licensing.FAEncryptionSalter.getHashPadding(sBetween.Length, iMagic, 2), -1);
            int iMagicIndex = sMagicHash.Length;
            sMagicHash = sMagicHash.Insert(iMagic, sBetween);
            return sMagicHash.Substring(0, iMagicIndex).encryptStringWithPassword(sKey + getProd().SecureStringToString());
        }




        private void setProd(SecureString p)
        {
            sSalt = p;
        }

        private SecureString getProd()
        {
            return sSalt;
        }

        public void setEmail(String e)
        {
            sEmail = e;
        }

        public void setPass(SecureString p) {
            validateEM();
            // Stores the SHA-256 of password + salt + email, so the email must be set before this
            // is called.
            sEncryptedData = p.SecureStringToString() + getSalt().SecureStringToString() + getEmail();
		    sEncryptedData = sEncryptedData.stringToSHA256String_Unicode();
        }

        public void setPass(string p)
        {
            // Takes an already-hashed value as is. importDetails uses this form.
            sEncryptedData = p;
        }

        public string getPass()
        {
            return sEncryptedData;
        }

        public SecureString getSecurePass()
        {
            return getPass().ToCharArray().charArrayToSecureString();
        }

        public String getEmail()
        {
            return sEmail;
        }

        protected void validateEM()
        {
            if (getEmail() == null && getEmail() == "") { throw new FAError_ParamCannotBeEmpty("Email Address"); }
        }

        protected void validatePA()
        {
            if (getPass() == null && getPass() == "") { throw new FAError_ParamCannotBeEmpty("Password"); }
        }

        public void validateEMPAS() { 
        validateEM();
            validatePA();
        }
        
    }
}

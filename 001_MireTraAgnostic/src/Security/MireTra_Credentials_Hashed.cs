/*
 * Adds a stored hash string to FACredentials and compares candidates against it. The stored hash
 * starts empty, and setEPASHash only validates the email and password.
 */
using System;
using System.Security;

//this is an agnostic class
//uses no windows specific calls to an OS functions.

namespace MireTra.Agnostic.Security
{
    class MireTra_Credentials_Hashed : FACredentials
    {
        private string sEPPHash = "";

        public MireTra_Credentials_Hashed(SecureString sProduct) : base(sProduct) { }
        public MireTra_Credentials_Hashed(SecureString sProduct, string sEncryptedCredentials, SecureString sKey) : base(sProduct, sEncryptedCredentials, sKey) { }

        public string getHash()
        {
            return sEPPHash;
        }

        public bool doHashesMatch(string sHash)
        {
            // False for null or empty input or an empty stored hash. Otherwise the result is
            // ordinal, case-sensitive string equality.
            if (null == sHash
                || sHash == ""
                || getHash() == "")
                return false;
            else
                return getHash().Equals(sHash);
        }

        private void setEPASHash()
        {
            validateEMPAS();
        }
    }
}

/*
 * Credentials with an extra stored hash string, which starts empty, and a comparison against a
 * given value.
 */
using System;
using System.Security;

namespace MireTra.Agnostic.Security
{
    class MireTra_Credentials_Hashed : FACredentials
    {
        private String sEPPHash = "";

        public MireTra_Credentials_Hashed(SecureString sProduct)
            : base(sProduct)
        {
        }

        public MireTra_Credentials_Hashed(SecureString sProduct, string sEncryptedCredentials, SecureString sKey)
            : base(sProduct, sEncryptedCredentials, sKey)
        {
        }

        public String getHash()
        {
            return sEPPHash;
        }

        public bool doHashesMatch(String sHash)
        {
            // A null or empty value on either side never matches, so two empty hashes don't count
            // as equal. Otherwise the comparison is an exact ordinal match.
            if (sHash == null || sHash == "" || getHash() == "")
            {
                return false;
            }
            return getHash().Equals(sHash);
        }

        private void setEPASHash()
        {
            validateEMPAS();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;

using MireTra.Agnostic.Error;

using MireTra.Agnostic.Lang;

using MireTra.Agnostic.Env;
using MireTra.Agnostic.Net;

namespace MireTra.Agnostic.LDAP
{
    /// <summary>
    /// A collection of static LDAP directory access functions.
    /// </summary>
    public static class FALDAPFunctions
    {
        /// <summary>
        /// Retrieves all computers in the specified DNS domain.
        /// </summary>
        /// <param name="sDomain">The DNS domain</param>
        /// <returns>A list of computers in the DNS domain.</returns>
        public static string[] getAllComputersLDAP(string sDomain)
        {
            System.Collections.Generic.List<string> lReturn = new List<string>();

            using (DirectoryEntry dDEntry = new DirectoryEntry("LDAP://" + sDomain))
            using (DirectorySearcher ds = new DirectorySearcher(dDEntry))
            {
            // Matches every computer object under the domain root.
            ds.Filter = "(objectClass=computer)";
            
            ds.SizeLimit = Int32.MaxValue;
            // A PageSize above zero turns on paged retrieval, so the results are not capped by a
            // single server response.
            ds.PageSize = Int32.MaxValue;

            using (SearchResultCollection results = ds.FindAll())
            foreach (SearchResult resEnt in results)
            {
                // GetDirectoryEntry binds a new object per result, so each one is disposed as soon
                // as it is read.
                using (DirectoryEntry dirEntry = resEnt.GetDirectoryEntry())
                {
                string sName = dirEntry.Name;
                // Name is the relative name, e.g. "CN=HOST01". The prefix check ignores case and
                // drops three characters, leaving "HOST01".
                if (sName.ToLower().StartsWith("cn="))
                    sName = sName.Substring(3);

                lReturn.Add(sName);
                }
            }
            }
            return lReturn.ToArray();
        }

        /// <summary>
        /// Retrieves all computers in the same DNS domain as the computer on which the function is executed from.
        /// If on a non-DNS domain machine, all workgroup computers will be returned.
        /// </summary>
        /// <returns>A list of computers.</returns>
        public static string[] getAllLocalComputersLDAP()
        {
            // The domain is the fully qualified name with "machine." removed, e.g.
            // "pc1.sub.domain" becomes "sub.domain". Replace is case-sensitive and removes every
            // occurrence. A name with no suffix is left unchanged.
            string sDomain = FAAddressFunctions.getFullyQualifiedHostName();
            sDomain = sDomain.Replace(FAEnvironment.getMachineName() + ".", "");
            return getAllComputersLDAP(sDomain);
        }
    }
}

using System;

//this is an agnostic class
//uses no windows specific calls to an OS functions.

namespace MireTra.Agnostic.Env
{
    /// <summary>
    /// Host identity read from the runtime without any OS-specific calls.
    /// </summary>
    public class FAEnvironment
    {
        /// <summary>
        /// Returns the NetBIOS name of this computer as the runtime reports it.
        /// </summary>
        public static string getMachineName()
        {
            return Environment.MachineName;
        }

        public static string getUserDomainName()
        {
            return Environment.UserDomainName;
        }
    }
}

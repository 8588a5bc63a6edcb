/*
 * Exception raised by SetCredentials when the service response holds a non-empty error element.
 */
using System;

namespace SilentPrintLicence
{
    public partial class LicenceCredentialsException : Exception
    {
        public LicenceCredentialsException() : base() { }
        public LicenceCredentialsException(string argMessage) : base(argMessage) { }
    }
}

using System;


namespace SilentPrintLicence
{
	/// <summary>
	/// Summary description for LicenceException.
	/// </summary>
	public partial class LicenceException : Exception
	{
		/// <summary>
		/// Raised when the service rejects an activation or deactivation request.
		/// </summary>
		public LicenceException() : base() {}
		public LicenceException(string argMessage) : base(argMessage) {}
	}
}

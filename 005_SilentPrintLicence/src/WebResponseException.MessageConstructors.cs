using System;

namespace SilentPrintLicence
{
	/// <summary>
	/// Summary description for WebResponseException.
	/// </summary>
	public partial class WebResponseException : Exception
	{
		/// <summary>
		/// Raised when the service gives an empty reply or reports an error or message.
		/// </summary>
		public WebResponseException() : base() {}
		public WebResponseException(string argMessage) : base(argMessage) {}
	}
}

using System;

namespace SilentPrintLicence
{
    /// <summary>
    /// An exception that occurs when the credentials file content is invalid.
    /// </summary>
    public partial class LicenceCredentialsException : Exception
    {
		/// <summary>
		/// Creates a new instance of the <see cref="LicenceCredentialsException"/> class with the specified error
        /// message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
		/// <param name="innerException">
        /// The exception that is the cause of the current exception, or a null reference if no inner exception is
        /// specified.
        /// </param>
        public LicenceCredentialsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

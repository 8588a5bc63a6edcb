using System;

namespace SilentPrintLicence
{
    /// <summary>
    /// An exception that occurs when a web response returns a non-OK status code.
    /// </summary>
    public partial class WebResponseException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="WebResponseException"/> class with the specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception, or a null reference if no inner exception is
        /// specified.
        /// </param>
        public WebResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

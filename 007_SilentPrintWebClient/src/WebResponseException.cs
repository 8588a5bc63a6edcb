using System;

namespace SilentPrintWebClient
{
    /// <summary>
    /// Exception indicating that an underlying failure occured.
    /// </summary>
    public class WebResponseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebResponseException"/> class.
        /// </summary>
        /// <param name="message">The message to display to the user.</param>
        /// <param name="innerException">The inner exception that caused the error.</param>
        public WebResponseException(String message, Exception innerException) : base(message, innerException) { }
    }
}

using System;
using System.Collections.Generic;
using MireTra.Agnostic;
using MireTra.Agnostic.Error;

namespace MireTra.Native.Error
{
    /// <summary>
    /// Holder for all the errors that have been thrown in scripts up until the point of 
    /// when they are called - this error object is only ever to be used within a script
    /// </summary>
    class FAError
    {
        //error list holder
        private List<Exception> errorList = new List<Exception>();

        /// <summary>
        /// Initialise
        /// </summary>
        public FAError() { }

        /// <summary>
        /// demonstrates if any error(s) are held
        /// </summary>
        public bool isError() { return getErrorCount() > 0; }

        /// <summary>
        /// returns the number of errors in the log
        /// </summary>
        public int getErrorCount() { return this.errorList.Count; }

        /// <summary>
        /// clears the error log - this function should be called as soon
        /// as the errors have been dealt with
        /// </summary>
        public void clearErrors() { this.errorList.Clear(); }

        /// <summary>
        /// adds an error to the error log
        /// </summary>
        public void addError(Exception e) { this.errorList.Add(e); }

        /// <summary>
        /// removes an error from the error log
        /// </summary>
        public Exception removeError(int i)
        {
            Exception toReturn = null;

            // Only the upper bound is checked; a negative index still reaches the list and throws.
            if (i < getErrorCount())
            {
                toReturn = this.errorList[i];
                this.errorList.RemoveAt(i);
            }

            // Returns null when the index is past the end, leaving the list unchanged.
            return toReturn;
        }

        /// <summary>
        /// picks an exception from the list of exceptions
        /// if can return, otherwise returns a no error exception
        /// </summary>
        public Exception getError(int i) { return i < getErrorCount() ? this.errorList[i] : new FAError_NoError(); }

        /// <summary>
        /// get some more specific information about the
        /// error - the messages attached to the error
        /// </summary>
        public String getErrorMessage(int i)
        {
            // An index past the end yields the message of a fresh FAError_NoError, not an empty
            // string.
            return FAFormatter.sanitiseString(getError(i).Message);
        }

        /// <summary>
        /// get some more specific information about the
        /// error - the stack trace details
        /// </summary>
        public String getErrorTrace(int i)
        {
            // For that no-error object the stack trace was never thrown, so it is null before
            // sanitising.
            return FAFormatter.sanitiseString(getError(i).StackTrace);
        }

        /// <summary>
        /// get some more specific information about the
        /// error - the inner errors message
        /// if can return, otherwise returns zero length string
        /// </summary>
        public String getInnerErrorMessage(int i)
        {
            // Returns an empty string when there is no inner exception, including for the no-error
            // object.
            return getError(i).InnerException != null ? FAFormatter.sanitiseString(getError(i).InnerException.Message) : "";
        }

        /// <summary>
        /// get some more specific information about the
        /// error - the inner errors stack trace details
        /// if can return, otherwise returns zero length string
        /// </summary>
        public String getInnerErrorTrace(int i)
        {
            return getError(i).InnerException != null ? FAFormatter.sanitiseString(getError(i).InnerException.StackTrace) : "";
        }
    }
}

/*
 * Holds one log entry's priority, timestamp and message. Equality, ordering and hashing all use
 * the timestamp alone, so two lines with different messages but the same timestamp compare equal.
 */
using System;

namespace MireTra.Agnostic.Logging
{
    public class FALogLine
    {

        private LogPriority lPriority;
        private DateTime dtTimeStamp;
        private string sMessage;

        public FALogLine(LogPriority lp, DateTime sDate, string sMessage)
        {
            setLogPriority(lp);
            setTimeStamp(sDate);
            setMessage(sMessage);
        }

        /// <summary>
        /// Stamps local time. DateTime comparisons ignore Kind, so a line built with a UTC
        /// timestamp is compared by raw ticks against local ones.
        /// </summary>
        public FALogLine(LogPriority lp, string sMessage)
        {
            setLogPriority(lp);
            setTimeStamp(DateTime.Now);
            setMessage(sMessage);
        }

        public string getMessage()
        {
            return sMessage;
        }

        private void setMessage(string m)
        {
            sMessage = m;
        }

        public LogPriority getLogPriority()
        {
            return lPriority;
        }

        private void setLogPriority(LogPriority lp)
        {
            lPriority = lp;
        }

        public DateTime getTimeStamp()
        {
            return dtTimeStamp;
        }

        private void setTimeStamp(DateTime dt)
        {
            dtTimeStamp = dt;
        }

        //Set the message of the log file to show the line has been delayed - for debugging
        public void setDelayed()
        {
            // Appends the marker on every call, so calling twice leaves two markers.
            sMessage = sMessage + "(*)";
        }

        public static bool operator ==(FALogLine lLine1, FALogLine lLine2)
        {
            // Casting to object makes these null checks compare references instead of calling this
            // operator again. Two nulls are equal; one null and one line are not.
            if ((object)lLine1 == null && (object)lLine2 == null) return true;

            if ((object)lLine1 == null || (object)lLine2 == null) return false;

            return (lLine1.getTimeStamp() == lLine2.getTimeStamp());
        }

        public static bool operator !=(FALogLine lLine1, FALogLine lLine2)
        {
            if ((object)lLine1 == null && (object)lLine2 == null) return false;

            if ((object)lLine1 == null || (object)lLine2 == null) return true;

            return (lLine1.getTimeStamp() != lLine2.getTimeStamp());
        }

        public static bool operator >=(FALogLine lLine1, FALogLine lLine2)
        {
            // These ordering operators read both operands without a null check, so both must be
            // non-null.
            return (lLine1.getTimeStamp() >= lLine2.getTimeStamp());
        }

        public static bool operator <=(FALogLine lLine1, FALogLine lLine2)
        {
            return (lLine1.getTimeStamp() <= lLine2.getTimeStamp());
        }

        public static bool operator <(FALogLine lLine1, FALogLine lLine2)
        {
            return (lLine1.getTimeStamp() < lLine2.getTimeStamp());
        }

        public static bool operator >(FALogLine lLine1, FALogLine lLine2)
        {
            return (lLine1.getTimeStamp() > lLine2.getTimeStamp());
        }

        public bool Equals(FALogLine obj)
        {
            if ((object)obj == null) return false;

            return dtTimeStamp.Equals(obj.getTimeStamp());
        }

        public override bool Equals(object obj)
        {
            // "as" gives null for anything that is not an FALogLine, and the typed Equals returns
            // false for null.
            return Equals(obj as FALogLine);
        }

        public override int GetHashCode()
        {
            // Hashes the same timestamp that Equals compares, so equal lines share a hash code, as
            // Dictionary and HashSet require.
            return dtTimeStamp.GetHashCode();
        }

    }
}

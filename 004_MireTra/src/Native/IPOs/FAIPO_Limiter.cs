using System;
using MireTra.Agnostic;

namespace MireTra.Native.IPOs
{
    /// <summary>
    /// used to represent a link between an IPO
    /// and a limit, if exists, of how many files of
    /// a specific type within the IPOPoller list
    /// </summary>
    public class FAIPO_Limiter
    {
        /// <summary>
        /// The IPO type this limit applies to.
        /// </summary>
        private Type tIPO;
        /// <summary>
        /// The maximum number of files of this type, when a limit exists.
        /// </summary>
        private int iIPOLimit;

        /// <summary>
        /// initialise
        /// </summary>
        public FAIPO_Limiter(Type ipo, int iLimit)
        {
            // Both values go through the setters so any later checks in them also apply here.
            setIPOType(ipo);
            setLimit(iLimit);
        }

        #region [Code Copies]

        /// <summary>
        /// tells you the IPO type on this record
        /// </summary>
        public Type getIPOType() { return this.tIPO; }

        /// <summary>
        /// sets IPO type on this record
        /// </summary>
        public void setIPOType(Type ipo) { this.tIPO = ipo; }

        /// <summary>
        /// tells you the limit on this record
        /// </summary>
        public int getLimit() { return this.iIPOLimit; }

        /// <summary>
        /// sets IPO limit on this record
        /// </summary>
        public void setLimit(int i) { this.iIPOLimit = i; }

        /// <summary>
        /// check if the type at hand is this type or not
        /// </summary>
        public bool isTypeMatch(Type i) { return FATypeConversionFunctions.typesMatch(i, this.getIPOType()); } 

        #endregion
    }
}

/*
 * Checks and reorders the IPOs held by an FAIPOHandler against an array of types, comparing each
 * IPO by the full name of its runtime type. One method tells whether the handler holds only listed
 * types; the other moves IPOs of listed types to the front.
 */
using System;
using MireTra.Native.IPOs;
using MireTra.Native.Variables;
using MireTra.Native.Files;
using MireTra.Agnostic.Logging;

namespace MireTra.Native.Utility
{
    public class FALicenceFunctions
    {
        #region IPO's

        /// <summary>
        /// True only when every IPO's type is listed and the match count does not exceed the array
        /// length; an empty handler gives true. For example, with types A and B, IPOs A and B give
        /// 2 matches and true, A, A, A gives 3 and false, and a C anywhere gives false.
        /// </summary>
        public static bool IPOHandlerMatchesIPOArray(FAIPOHandler ipoHandler, Type[] ipoTypes)
        {
            int iMatches = 0;
            int inComplianceIPOs = 0;
            foreach (FAIPO i in ipoHandler.getIPOs())
            {
                bool bIsCompliant = false;
                foreach (Type t in ipoTypes)
                    if (t.FullName == i.GetType().FullName)
                    {
                        bIsCompliant = true;
                        iMatches++;
                    }
                if (!bIsCompliant)
                    inComplianceIPOs++;
            }
            if (  iMatches <= ipoTypes.Length 
               && inComplianceIPOs == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Null or empty ipoTypes returns true without touching the handler. Any exception returns
        /// false, possibly after some IPOs were already moved.
        /// </summary>
        public static bool IPOEnsureFirst(FAIPOHandler ipoHandler, Type[] ipoTypes)
        {
            if (ipoTypes == null || ipoTypes.Length == 0)
                return true;

            try
            {
                for (int index = 0; index < ipoHandler.getIPOCount(); index++)
                {
                    foreach (Type t in ipoTypes)
                    {
                        // Fetched again for each type, because an insert at index 0 can change
                        // which IPO sits at index.
                        FAIPO ipo = ipoHandler.getIPO(index);
                        if (t.FullName == ipo.GetType().FullName)
                            ipoHandler.insertIPOAt(ipo, 0, true);
                    }
                }
                return true;
            }
            catch
            { /* do nothing. */ }
            return false;
        }

        #endregion
    }
}

/*
 * Formats LANG.err_ipo_limit_exceeded_2p with a task name and the FullName of tIPO, so a null tIPO
 * throws before the base runs.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_IPOLimitExceeded : FAError_FormattedException
    {
        public FAError_IPOLimitExceeded(string sTaskName, Type tIPO) : base(LANG.err_ipo_limit_exceeded_2p, sTaskName, tIPO.FullName)
        {
        }
        public FAError_IPOLimitExceeded(Exception e) : base(e)
        {
        }
    }
}

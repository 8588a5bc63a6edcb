/*
 * Passes the current value and the maximum, both as strings, with LANG.err_stack_too_long_2p to
 * the base, or wraps an exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_StackTooLong : FAError_FormattedException
    {
        public FAError_StackTooLong(string sCurrent, string sMax) : base(LANG.err_stack_too_long_2p, sCurrent, sMax)
        {
        }
        public FAError_StackTooLong(Exception e) : base(e)
        {
        }
    }
}

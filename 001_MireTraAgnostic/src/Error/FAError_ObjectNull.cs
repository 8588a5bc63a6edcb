/*
 * Passes an object name with LANG.err_object_null_1p to the formatting base, or wraps an existing
 * exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_ObjectNull : FAError_FormattedException
    {
        public FAError_ObjectNull(string sName) : base(LANG.err_object_null_1p, sName)
        {
        }
        public FAError_ObjectNull(Exception e) : base(e)
        {
        }
    }
}

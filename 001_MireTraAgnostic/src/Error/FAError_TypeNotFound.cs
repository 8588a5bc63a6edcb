/*
 * Passes a type name with LANG.err_type_not_found_1p to the formatting base, or wraps an existing
 * exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_TypeNotFound : FAError_FormattedException
    {
        public FAError_TypeNotFound(string sName) : base(LANG.err_type_not_found_1p, sName)
        {
        }
        public FAError_TypeNotFound(Exception e) : base(e)
        {
        }
    }
}

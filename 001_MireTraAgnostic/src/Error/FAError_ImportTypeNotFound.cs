/*
 * Passes the missing type name with LANG.err_imported_type_missing_1p to the formatting base, or
 * wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_ImportTypeNotFound: FAError_FormattedException
    {
        public FAError_ImportTypeNotFound(string sTypeName) : base(LANG.err_imported_type_missing_1p, sTypeName)
        {
        }
        public FAError_ImportTypeNotFound(Exception e) : base(e)
        {
        }
    }
}

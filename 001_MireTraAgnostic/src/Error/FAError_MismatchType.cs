/*
 * Hands the wrong type name to the base before the expected one, the reverse of the constructor's
 * parameter order, together with LANG.err_type_mismatch_2p.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_MismatchType : FAError_FormattedException
    {
        public FAError_MismatchType(string sTypeName, string sWrongTypeName) : base(LANG.err_type_mismatch_2p, sWrongTypeName, sTypeName)
        {
        }
        public FAError_MismatchType(Exception e) : base(e)
        {
        }
    }
}

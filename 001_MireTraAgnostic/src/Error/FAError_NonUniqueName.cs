/*
 * Formats LANG.err_Non_Unique_Name_1p with the repeated name through the base, or wraps an
 * existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_NonUniqueName : FAError_FormattedException
    {
        public FAError_NonUniqueName(string sName) : base(LANG.err_Non_Unique_Name_1p, sName)
        {
        }
        public FAError_NonUniqueName(Exception e) : base(e)
        {
        }
    }
}

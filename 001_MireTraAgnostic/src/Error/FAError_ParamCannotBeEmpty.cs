/*
 * Names the empty parameter for LANG.err_Empty_Param_1p through the formatting base, or instead
 * wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_ParamCannotBeEmpty : FAError_FormattedException
    {
        public FAError_ParamCannotBeEmpty(string sParamName) : base(LANG.err_Empty_Param_1p, sParamName)
        {
        }
        public FAError_ParamCannotBeEmpty(Exception e) : base(e)
        {
        }
    }
}

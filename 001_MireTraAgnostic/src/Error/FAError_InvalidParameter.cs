/*
 * Uses LANG.err_parameter_invalid_2p when a description is supplied and
 * LANG.err_parameter_invalid_1p when only the parameter name is given; a third constructor wraps
 * an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_InvalidParameter : FAError_FormattedException
    {
        public FAError_InvalidParameter(string sName, string description) : base(LANG.err_parameter_invalid_2p, sName, description)
        {
        }
        public FAError_InvalidParameter(string sName) : base(LANG.err_parameter_invalid_1p, sName)
        {
        }
        public FAError_InvalidParameter(Exception e) : base(e)
        {
        }
    }
}

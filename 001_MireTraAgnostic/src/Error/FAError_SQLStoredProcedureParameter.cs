/*
 * Formats LANG.err_sql_proc_parameters_3p with sProc, the exception text and the stack, in that
 * order, or instead wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_SQLStoredProcedureParameter : FAError_FormattedException
    {
        public FAError_SQLStoredProcedureParameter(string sProc, string sException, string sStack)
            : base(LANG.err_sql_proc_parameters_3p, sProc, sException, sStack) { }
        public FAError_SQLStoredProcedureParameter(Exception e)
            : base(e) { }
    }
}

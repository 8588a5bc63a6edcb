/*
 * Gives sProc, the exception text and the stack to the base with LANG.err_sql_proc_execution_3p;
 * the second constructor wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_SQLCommandExecution : FAError_FormattedException
    {
        public FAError_SQLCommandExecution(string sProc, string sException, string sStack) :  base(LANG.err_sql_proc_execution_3p, sProc, sException, sStack)
        {
        }
        public FAError_SQLCommandExecution(Exception e) : base(e)
        {
        }
    }
}

/*
 * Formats LANG.err_imported_task_exception_3p with the task name, the message and the stack, in
 * that order, or wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_TaskImportException : FAError_FormattedException
    {
        public FAError_TaskImportException(string sTaskName, string sMessage, string sStack) : base(LANG.err_imported_task_exception_3p, sTaskName, sMessage, sStack)
        {
        }
        public FAError_TaskImportException(Exception e) : base(e)
        {
        }
    }
}

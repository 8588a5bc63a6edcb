/*
 * Formats LANG.err_task_licence_mismatch_1p with a task name through the base class, or instead
 * wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_Licence_Type_Missmatch : FAError_FormattedException
    {
        public FAError_Licence_Type_Missmatch(string sTaskName) : base(LANG.err_task_licence_mismatch_1p, sTaskName)
        {
        }
        public FAError_Licence_Type_Missmatch(Exception e) : base(e)
        {
        }
    }
}

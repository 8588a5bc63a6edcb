/*
 * Formats LANG.err_task_not_recognised_1p with the given name through the base, or instead wraps
 * an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_TaskNotRecognised : FAError_FormattedException
    {
        public FAError_TaskNotRecognised(string sName) : base(LANG.err_task_not_recognised_1p, sName)
        {
        }
        public FAError_TaskNotRecognised(Exception e) : base(e)
        {
        }
    }
}

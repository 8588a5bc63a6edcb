/*
 * Names the conflicting program for LANG.err_incompatible_software_running_1p through the
 * formatting base, or instead wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_IncompatibleSoftwareRunning : FAError_FormattedException
    {
        public FAError_IncompatibleSoftwareRunning(string sProg) : base(LANG.err_incompatible_software_running_1p, sProg)
        {
        }
        public FAError_IncompatibleSoftwareRunning(Exception e) : base(e)
        {
        }
    }
}

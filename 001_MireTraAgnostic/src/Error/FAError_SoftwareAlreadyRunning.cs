/*
 * Names the program for LANG.err_software_already_running_1p through the formatting base, or
 * instead wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_SoftwareAlreadyRunning : FAError_FormattedException
    {
        public FAError_SoftwareAlreadyRunning(string sProg) : base(LANG.err_software_already_running_1p, sProg)
        {
        }
        public FAError_SoftwareAlreadyRunning(Exception e) : base(e)
        {
        }
    }
}

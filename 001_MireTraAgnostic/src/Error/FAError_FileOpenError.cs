/*
 * Pairs LANG.err_file_open_error with the given name for the formatting base, or wraps an existing
 * exception.
 */
using System;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_FileOpenError : FAError_FormattedException
    {
        public FAError_FileOpenError(string sName) : base(LANG.err_file_open_error, sName)
        {
        }
        public FAError_FileOpenError(Exception e) : base(e)
        {
        }
    }
}

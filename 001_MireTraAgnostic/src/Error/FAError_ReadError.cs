/*
 * Formats LANG.err_file_read_error_3p with the file path, the exception text and the stack, in
 * that order, or wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_ReadError : FAError_FormattedException
    {
        public FAError_ReadError(string sFilePath, string sException, string sStack)
            : base(LANG.err_file_read_error_3p, sFilePath, sException, sStack) { }
        public FAError_ReadError(Exception e)
            : base(e) { }
    }
}

/*
 * Gives the exception text, the stack and the URL, in that order, to the base with
 * LANG.err_http_exception_3p; the other constructor wraps an exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_HTTPException : FAError_FormattedException
    {
        public FAError_HTTPException(string sException, string sStack, string sURL) : base(LANG.err_http_exception_3p, sException, sStack, sURL)
        {
        }
        public FAError_HTTPException(Exception e) : base(e)
        {
        }
    }
}

/*
 * Exception that uses the LANG.err_background_worker_not_cancelled text, or is built around an
 * existing exception handed to the base class.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_BackgroundWorkerNotCancelled : FAError_BaseException
    {
        public FAError_BackgroundWorkerNotCancelled() : base(LANG.err_background_worker_not_cancelled)
        {
        }

        public FAError_BackgroundWorkerNotCancelled(Exception e) : base(e)
        {
        }
    }
}

/*
 * Formats LANG.err_background_worker_not_cancelled_2p with a type and a name through the base
 * class, or instead wraps an existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_BackgroundWorkerNotCancelledTypeName : FAError_FormattedException
    {
        public FAError_BackgroundWorkerNotCancelledTypeName(string sType, string sName) : base(LANG.err_background_worker_not_cancelled_2p, sType, sName)
        {
        }
        public FAError_BackgroundWorkerNotCancelledTypeName(Exception e) : base(e)
        {
        }
    }
}

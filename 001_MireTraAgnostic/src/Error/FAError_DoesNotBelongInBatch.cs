/*
 * Passes a file name with LANG.err_does_not_belong_in_batch_1p to the formatting base, or wraps an
 * existing exception.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_DoesNotBelongInBatch : FAError_FormattedException
    {
        public FAError_DoesNotBelongInBatch(string sFile) : base(LANG.err_does_not_belong_in_batch_1p, sFile)
        {
        }
        public FAError_DoesNotBelongInBatch(Exception e) : base(e)
        {
        }
    }
}

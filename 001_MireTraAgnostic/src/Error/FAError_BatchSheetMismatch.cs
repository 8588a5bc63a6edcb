/*
 * Passes the found value and then the expected value, in that order, with
 * LANG.err_invalid_file_in_batch_2p to the formatting base.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_BatchSheetMismatch : FAError_FormattedException
    {
        public FAError_BatchSheetMismatch(string sVarFound, string sVarExpected) : base(LANG.err_invalid_file_in_batch_2p, sVarFound, sVarExpected)
        {
        }
        public FAError_BatchSheetMismatch(Exception e) : base(e)
        {
        }
    }
}

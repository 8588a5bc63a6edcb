/*
 * Exception that carries the fixed LANG.err_wrong_files_returned_from_batch text, or is built
 * around an existing exception passed to the base.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_BatchSheetWrongFilesReturned : FAError_BaseException
    {
        public FAError_BatchSheetWrongFilesReturned() : base(LANG.err_wrong_files_returned_from_batch)
        {
        }
        public FAError_BatchSheetWrongFilesReturned(Exception e) : base(e)
        {
        }
    }
}

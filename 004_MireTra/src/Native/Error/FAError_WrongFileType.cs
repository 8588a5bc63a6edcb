using System;

namespace MireTra.Native.Error
{
    /// <summary>
    /// An error thrown when a file is found to not match specific file criteria
    /// </summary>
    public class FAError_WrongFileType : MireTra.Agnostic.Error.FAError_FormattedException
    {
        /// <summary>
        /// The third placeholder is the bad file's extension lower-cased with dots removed, so
        /// ".DOCX" becomes "docx".
        /// </summary>
        public FAError_WrongFileType(String sDesiredExtension, Files.FAFileType fBad) : 
            base(MireTra.Agnostic.Lang.LANG.err_incorrect_file_type_3p, 
                 new string[] { sDesiredExtension, fBad.getCurrentFileNameWithoutExtension(), fBad.getCurrentFileExtension().ToLower().Replace(".", "") }) 
        { }

        /// <summary>
        /// Wraps an existing exception instead of building the formatted wrong-type message.
        /// </summary>
        public FAError_WrongFileType(Exception e) : base(e) { }
    }
}

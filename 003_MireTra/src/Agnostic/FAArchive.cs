using System;


namespace MireTra.Agnostic
{
    /// <summary>
    /// The Type of archiver the applicaiton shall use
    /// </summary>
    public enum FAArchive
    {
        /// <summary>
        /// Only one archive format is defined.
        /// </summary>
        ZIP
    }
}

using System;

namespace MireTra.Agnostic.Lang
{
    /// <summary>
    /// Languages supported... available attributes in the application are based upon these languages
    /// </summary>
    public struct SupportedLanguages {
        /// <summary>
        /// UK English
        /// </summary>
        public const String ENG = "ENG";
    };

}

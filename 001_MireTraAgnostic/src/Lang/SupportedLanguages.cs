/*
 * Holds ENG as a const, so callers compile its value in.
 */
namespace MireTra.Agnostic.Lang {
    public struct SupportedLanguages {
        public const string ENG = "ENG";
    }
}

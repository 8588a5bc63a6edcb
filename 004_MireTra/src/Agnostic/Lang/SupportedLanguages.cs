/*
 * Holds language codes as string constants; ENG is the only one.
 */
namespace MireTra.Agnostic.Lang
{
    public struct SupportedLanguages
    {
        public const string ENG = "ENG";
    }
}

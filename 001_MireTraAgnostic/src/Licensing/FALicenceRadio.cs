/*
 * renewLicence ignores its input and returns an empty string.
 */
using MireTra.Agnostic.File;

namespace MireTra.Agnostic.Licensing
{
    public class FALicenceRadio
    {
        public static string renewLicence(string lic)
        {
            return "";
        }
    }
}

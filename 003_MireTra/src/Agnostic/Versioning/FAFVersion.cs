/*
 * Holds one process-wide framework version number, starting at 1, which callers read and overwrite
 * through the static getter and setter.
 */
namespace MireTra.Agnostic.Versioning
{
    public static class FAFVersion
    {
        #region Variables

        private static int iFrameworkVersion = 1;

        #endregion Variables

        #region Setter/Getters

        public static void setVersion(int iV)
        {
            iFrameworkVersion = iV;
        }

        public static int getVersion()
        {
            return iFrameworkVersion;
        }

        #endregion Setter/Getters
    }
}

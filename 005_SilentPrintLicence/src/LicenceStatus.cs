/*
 * Numbers licence states in declaration order, from Undetermined at 0 through Recheck at 9.
 */
namespace SilentPrintLicence
{
    public enum LicenceStatus
    {
        Undetermined = 0,
        Unlicenced = 1,
        Licenced = 2,
        Loading = 3,
        Activating = 4,
        Deactivating = 5,
        Expired = 6,
        Error = 7,
        Checking = 8,
        Recheck = 9
    }
}

/*
 * Enums for licence state and hardware-pattern records. UNLICENCED is value 0 and so the default
 * FALicenceStatus. FAPatternImportance ranks LOW to HIG. FAPatternOrigin names Windows WMI classes
 * plus Regsitry as pattern sources.
 */
namespace MireTra.Agnostic.Licensing
{
    public enum FALicenceStatus
    {
        UNLICENCED,
        ACTIVATING,
        DEACTIVATING,
        LICENCED,
        EXPIRED,
        ERROR,
        CHECKING,
        RECHECK,
        LOADING
    }

    public enum FAPatternImportance
    {
        LOW,
        MED,
        HIG
    }

    public enum FAPatternOrigin
    {
        Win32_Processor,
        Win32_BaseBoard,
        Win32_BIOS,
        Win32_DiskDrive,
        Win32_NetworkAdapterConfiguration,
        Win32_PhysicalMemory,
        Regsitry,
    }
}

/*
 * Origins are numbered from zero; names match Windows WMI hardware classes.
 */
namespace MireTra.Agnostic.Licensing {
    public enum FAPatternOrigin {
        Win32_Processor=0,
        Win32_BaseBoard,//aka motherboard
        Win32_BIOS,
        Win32_DiskDrive,
        Win32_NetworkAdapterConfiguration
    }
}

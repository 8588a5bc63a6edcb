namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// File Settings defining the importance for the parameter either <c>LOW</c>, <c>MED</c>, <c>HIGH</c>
    /// </summary>
    public enum FAPatternImportance
    {
        /// <summary>
        /// The per-value percentages are not applied in the enum itself.
        /// </summary>
        LOW, //25 % of overall points
        MED, //50 % of overall points
        /// <summary>
        /// The member is spelled HIG, and its name is used as it stands.
        /// </summary>
        HIG //75 % of overall points, 1/3 of points needed to succeed
    };

    /// <summary>
    /// Wmi Origin: Win32_BaseBoard, Win32_BIOS, Win32_DiskDrive, Win32_NetworkAdapterConfiguration, Win32_PhysicalMemory, Win32_Processor,
    /// or Registry for a reg search
    /// </summary>
    public enum FAPatternOrigin
    {
        Win32_Processor,//Low
        Win32_BaseBoard, //Base
        Win32_BIOS, //High
        Win32_DiskDrive,//Low
        Win32_NetworkAdapterConfiguration, //Med
        Win32_PhysicalMemory, //Med
        /// <summary>
        /// The registry member is spelled Regsitry; renaming it breaks matching by name.
        /// </summary>
        Regsitry
    };
}

namespace SilentPrintConfiguration
{
    /// <summary>
    ///     SilentPrintApplicationTypes
    /// </summary>
    public enum SilentPrintApplicationTypes
    {
        /// <summary>
        ///     Interface
        /// </summary>
        Interface = 1,
        /// <summary>
        ///     Client
        /// </summary>
        Client = 2
    }

}

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Status of the current licenced progress of the application
    /// </summary>
    public enum FALicenceStatus
    {
        /// <summary>
        /// Order matters if the status is stored by number.
        /// </summary>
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

}

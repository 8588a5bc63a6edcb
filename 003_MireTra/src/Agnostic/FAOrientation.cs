namespace MireTra.Agnostic
{
    /// <summary>
    /// The page orientation the application shall use
    /// </summary>
    public enum FAOrientation
    {
        /// <summary>
        /// Stored numerically, so new values should be added at the end.
        /// </summary>
        AUTO,
        FORCE_PORTRAIT,
        FORCE_LANDSCAPE
    }
}

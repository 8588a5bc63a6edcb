using System;


namespace MireTra.Agnostic
{
    /// <summary>
    /// The Type of image scaling the applicaition shall use
    /// </summary>
    public enum FAScaling
    {
        /// <summary>
        /// Stored numerically, so new values should be added at the end.
        /// </summary>
        SCALE_NONE,
        SCALE_PRESERVE_RATIO,
        SCALE_STRETCH
    }
}

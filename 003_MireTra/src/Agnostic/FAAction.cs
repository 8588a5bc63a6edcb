using System;

namespace MireTra.Agnostic
{
    /// <summary>
    /// The FAAction defines the Action the action manager will perform when
    /// a failed FARunner occurs
    /// </summary>
    public enum FAAction
    {
        /// <summary>
        /// Order matters if these values are stored by number.
        /// </summary>
        FAIL,
        RETRY,
        IGNORE
    }
}

using System;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// Time functions of the service.
    /// </summary>
    public static class FATimeFunctions
    {
        /// <summary>
        /// The current time of this machine, in UTC like the service's own time stamps.
        /// </summary>
        public static DateTime getLocalNetTime()
        {
            return DateTime.UtcNow;
        }
    }
}

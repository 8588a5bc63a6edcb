/*
 * Log priority levels, numbered 0 to 5 in declaration order.
 */
namespace MireTra.Agnostic.Logging {
    public enum LogPriority {
        TRIVIAL,
        INFORMATION,
        IMPORTANT,
        WARNING,
        ERROR,
        DEVELOPMENT
    }
}

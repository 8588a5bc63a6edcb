/*
 * Log priority levels, declared from TRIVIAL (0) through DEVELOPMENT (5).
 */
namespace MireTra.Agnostic.Logging
{
    public enum LogPriority 
    {
        TRIVIAL,
        INFORMATION,
        IMPORTANT,
        WARNING,
        ERROR,
        DEVELOPMENT
    }
}

/*
 * Six priorities ordered upward; DEVELOPMENT is 5, numerically above ERROR.
 */
namespace MireTra.Agnostic.Logging {
    public enum LogPriority{
        TRIVIAL,
        INFORMATION,
        IMPORTANT,
        WARNING,
        ERROR,
		DEVELOPMENT
    }
}

/*
 * Four group logic options, numbered 0 to 3 in declaration order.
 */
namespace MireTra.Agnostic.Variables {
    public enum FAGroupLogic {
        AND,
        OR,
        DEALBREAKER,
        REQUIRED
    }
}

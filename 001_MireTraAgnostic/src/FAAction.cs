/*
 * Three-member enum; FAIL is zero, so an unset field holds FAIL.
 */
namespace MireTra.Agnostic {
    public enum FAAction{
        FAIL,
        RETRY,
        IGNORE
    }
}

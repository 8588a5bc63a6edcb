/*
 * Ten match comparison kinds, numbered 0 to 9 in declaration order, so reordering members changes
 * their integer values.
 */
namespace MireTra.Agnostic.Variables {
    public enum FAMatchLogic {
        EQUALS,
        CONTAINS,
        NOT_EQUAL,
        NOT_CONTAINS,
        CONTAINS_CASE_SENSITIVE,
        EQUALS_CASE_INSENSITIVE,
        GREATER_THAN_OR_EQUAL,
        GREATER_THAN,
        LESSER_THAN_OR_EQUAL,
        LESSER_THAN
    }
}

/*
 * Enums that describe typed variables, how a variable's value is matched, and how match results
 * are grouped.
 */
using MireTra.Native.Utility;

namespace MireTra.Agnostic.Variables
{
    public enum FAVariableType
    {
        STRING,
        BOOL,
        INT,
        LONGINT,
        DUPLEX,
        SCALE,
        DATE,
        TIME,
        ARCHIVE,
        ACTION,
        DAYOFWEEK,
        ORIENTATION
    }

    /// <summary>
    /// Mixes text tests (equality, containment, case variants) with ordered comparisons; EQUALS is
    /// value 0 and therefore the default.
    /// </summary>
    public enum FAMatchLogic
    {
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

    /// <summary>
    /// Offers AND, OR and DEALBREAKER as ways to join conditions.
    /// </summary>
    public enum FAGroupLogic
    {
        AND,
        OR,
        DEALBREAKER
    }
}

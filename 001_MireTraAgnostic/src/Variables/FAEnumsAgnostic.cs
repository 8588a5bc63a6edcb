/*
 * Three enums for group logic, variable types and match logic, each numbered from zero.
 */
using System.Xml.Serialization;

namespace MireTra.Agnostic.Variables {
    public enum FAGroupLogic {
        AND,
        OR,
        DEALBREAKER  
    }
    public enum FAVariableType {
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
        DAYOFWEEK
    }
    /// <summary>
    /// Ten match kinds; EQUALS is zero, so an unset field of this type holds EQUALS.
    /// </summary>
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

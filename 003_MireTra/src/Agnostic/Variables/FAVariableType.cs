/*
 * Twelve variable types, numbered 0 to 11 in declaration order; appending new members leaves
 * existing values unchanged.
 */
namespace MireTra.Agnostic.Variables {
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
        DAYOFWEEK,
        ORIENTATION
    }
}

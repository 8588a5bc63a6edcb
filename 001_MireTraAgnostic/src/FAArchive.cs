/*
 * Holds only ZIP, value zero, which is also the enum's default.
 */
namespace MireTra.Agnostic {
    public enum FAArchive {
        ZIP
    }
}

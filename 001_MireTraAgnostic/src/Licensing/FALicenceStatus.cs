/*
 * Eight licence states; UNLICENCED is zero, the default for unset fields.
 */
namespace MireTra.Agnostic.Licensing {
    public enum FALicenceStatus {
        UNLICENCED,
        ACTIVATING,
        DEACTIVATING,
        LICENCED,
        EXPIRED,
        ERROR,
        CHECKING,
        RECHECK
    }
}

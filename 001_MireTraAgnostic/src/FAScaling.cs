/*
 * Three scaling modes; SCALE_NONE is zero and so the default value.
 */
namespace MireTra.Agnostic {
    public enum FAScaling {
        SCALE_NONE,
        SCALE_PRESERVE_RATIO,
        SCALE_STRETCH
    }
}

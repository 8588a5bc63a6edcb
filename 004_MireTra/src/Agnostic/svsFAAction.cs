/*
 * Small option enums: failure handling (FAIL, RETRY, IGNORE), page orientation, archive format
 * (ZIP only) and image scaling.
 */
namespace MireTra.Agnostic 
{
    public enum FAAction 
    {
        FAIL, 
        RETRY,
        IGNORE
    }

    public enum FAOrientation
    {
        AUTO,
        FORCE_PORTRAIT,
        FORCE_LANDSCAPE
    }

    public enum FAArchive
    {
        ZIP
    }

    public enum FAScaling
    {
        SCALE_NONE,
        SCALE_PRESERVE_RATIO,
        SCALE_STRETCH
    }
}

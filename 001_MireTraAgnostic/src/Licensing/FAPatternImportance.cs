/*
 * Three importance levels ordered LOW=0, MED=1, HIG=2; comparisons follow that order.
 */
namespace MireTra.Agnostic.Licensing {
    public enum FAPatternImportance {
        LOW,
        MED,
        HIG,
    }
}

/*
 * Names the sub-patterns of two families, zig-zag and stretch; None comes first, so it is the
 * default value zero of an unset field.
 */
namespace UnderfloorHeating.BL.Enums
{
    public enum SubPatternType
    {
        // Placeholder entry to represent an actual None default
        None,
        ZigZag_AABA,
        ZigZag_AABBS,
        ZigZag_A90A90BS,
        ZigZag_AAB90S,
        ZigZag_ABBS,
        ZigZag_ABA,
        ZigZag_ABAB,
        ZigZag_ABBA,
        ZigZag_ABS,
        ZigZag_A45BS,
        ZigZag_AB45S,
        ZigZag_SASBS,
        ZigZag_SA120PlusS,
        Stretch_AA,
        Stretch_AA_Mid,
        Stretch_S,
    }
}

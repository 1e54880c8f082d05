/*
 * Kinds of pipework part. Unknown is 0, so it is the value of an unset field.
 */
namespace SyveRia.Enums
{
    public enum PipeworkPartType
    {
        Unknown,
        Segment,
        Bend
    }
}

/*
 * Precision units, from millisecond up to year.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum TruncateTo
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year
    }
}

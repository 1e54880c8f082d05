/*
 * Scales route preferences from 0 to 4; None, Default and NoImpact all share 0 and so compare
 * equal.
 */
namespace BelviLix.AutoDesign.Models.Enums
{
    public enum PreferenceImpact
    {
        None = 0,
        Default = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        NoImpact = 0,
        MaximizeAvailability = 4
    }
}

/*
 * An inclusive range check: 5.IsBetween(1, 5) is true, and a min above max always gives false.
 */
namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public static class IntExtensions
    {
        public static bool IsBetween(this int value, int min, int max) => (value >= min && value <= max);
    }
}

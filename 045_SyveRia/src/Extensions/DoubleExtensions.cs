using System;

namespace SyveRia.Extensions
{
    /// <summary>
    /// Comparisons of doubles that ignore differences below half a unit of the given decimal place.
    /// </summary>
    public static class DoubleExtensions
    {
        private static double Tolerance(int decimals) => 0.5 * Math.Pow(10, -decimals);

        public static bool NearlyEquals(this double a, double b, int decimals = 6) => Math.Abs(a - b) <= Tolerance(decimals);

        public static bool MeaningfullyGreaterThan(this double a, double b, int decimals = 6) => a - b > Tolerance(decimals);

        public static bool MeaningfullyLessThan(this double a, double b, int decimals = 6) => b - a > Tolerance(decimals);

        public static bool MeaningfullyGreaterThanOrEqual(this double a, double b, int decimals = 6) => a - b >= -Tolerance(decimals);

        public static bool MeaningfullyLessThanOrEqual(this double a, double b, int decimals = 6) => b - a >= -Tolerance(decimals);

        /// <summary>
        /// True when the value lies between the limits; a missing limit does not bound. With
        /// exclusive the limits themselves are outside.
        /// </summary>
        public static bool InRange(this double value, double? min, double? max, bool exclusive)
        {
            var aboveMin = !min.HasValue || (exclusive ? value > min.Value : value >= min.Value);
            var belowMax = !max.HasValue || (exclusive ? value < max.Value : value <= max.Value);
            return aboveMin && belowMax;
        }
    }
}

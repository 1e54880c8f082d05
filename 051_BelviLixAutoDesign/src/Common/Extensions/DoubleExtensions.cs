/*
 * Tolerance-based double comparison: two values match when their absolute difference is at most
 * the tolerance, 1e-6 by default.
 */
using System;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class DoubleExtensions
    {
        #region Methods

        public static bool IsAlmostEqual(this double d1, double d2, double tolerance = 1e-6)
        {
            return (Math.Abs(d1 - d2) <= tolerance);
        }

        #endregion
    }
}

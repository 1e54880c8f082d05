/*
 * Compares two doubles within an absolute tolerance, 1e-6 by default, inclusive at the boundary.
 */
using System;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class DoubleExtensions
    {
        public static bool IsAlmostEqual(this double d1, double d2, double tolerance = 0.000001)
        {
            return Math.Abs(d1 - d2) <= tolerance;
        }
    }
}

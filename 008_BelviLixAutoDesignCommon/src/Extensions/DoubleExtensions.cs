/*
 * Treats two doubles as equal when their absolute difference is at most the tolerance, which
 * defaults to 1e-6.
 */
using System;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class DoubleExtensions
    {
        public static bool IsAlmostEqual(this double d1, double d2, double tolerance = 0.000001)
        {
            var diff = Math.Abs(d1 - d2);
            return diff <= tolerance;
        }
    }
}

using MathNet.Numerics;
using MathNet.Spatial.Euclidean;

namespace BelviLix.AutoDesign.Math.Extensions
{
    public static class Point2DExtensions
    {
        /// <summary>
        /// Checks if this <paramref name="point"/> and <paramref name="other"/> points are almost the same (only insignificant difference).
        /// </summary>
        /// <param name="point">The point to compare with <paramref name="other"/>.</param>
        /// <param name="other">The other point to compare with <paramref name="point"/>.</param>
        /// <param name="tolerance">Precision to decide whether two magnitudes are the same or not. Default value = 1E-6.</param>
        /// <seealso cref="Precision.AlmostEqualInDecimalPlaces(double, double, int)"/>.
        /// <returns><see langword="true"/> if <paramref name="point"/> and <paramref name="other"/> are nearly equals; otherwise, <see langword="false"/>.</returns>
        public static bool IsAlmostEqual(this Point2D point, Point2D other, double tolerance = 1e-6)
            => Precision.AlmostEqual((point - other).Length, 0, tolerance);
    }
}

using MathNet.Numerics;
using MathNet.Spatial.Euclidean;

namespace BelviLix.AutoDesign.Math.Extensions
{
    public static class Vector2DExtensions
    {
        /// <summary>
        /// Checks if this <paramref name="vector"/> and <paramref name="other"/> vectors are almost the same (only insignificant difference).
        /// </summary>
        /// <param name="vector">The vector to compare with <paramref name="other"/>.</param>
        /// <param name="other">The other vector to compare with <paramref name="vector"/>.</param>
        /// <param name="tolerance">Precision to decide whether two magnitudes are the same or not. Default value = 1E-6.</param>
        /// <seealso cref="Precision.AlmostEqualInDecimalPlaces(double, double, int)"/>.
        /// <returns><see langword="true"/> if <paramref name="vector"/> and <paramref name="other"/> are nearly equals; otherwise, <see langword="false"/>.</returns>
        public static bool IsAlmostEqual(this Vector2D vector, Vector2D other, double tolerance = 1e-6)
            => Precision.AlmostEqual((vector - other).Length, 0, tolerance);
    }
}

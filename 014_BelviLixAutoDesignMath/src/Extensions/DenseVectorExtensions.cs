/*
 * Normalizes a dense vector by its 2-norm and casts the result back to DenseVector.
 */
using MathNet.Numerics.LinearAlgebra.Double;

namespace BelviLix.AutoDesign.Math.Extensions
{
    public static class DenseVectorExtensions
    {
        public static DenseVector Normalize(this DenseVector vector) => (DenseVector)vector.Normalize(2.0);
    }
}

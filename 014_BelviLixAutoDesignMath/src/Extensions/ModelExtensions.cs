using Double2 = BelviLix.AutoDesign.Math.Models.Double2;
using Double3 = BelviLix.AutoDesign.Math.Models.Double3;
using Int2 = BelviLix.AutoDesign.Math.Models.Int2;
using Int3 = BelviLix.AutoDesign.Math.Models.Int3;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using Matrix = BelviLix.AutoDesign.Math.Models.Matrix;

namespace BelviLix.AutoDesign.Math.Extensions
{
    internal static class ModelExtensions
    {
        public static DenseVector ToDenseVector(this IVector<double> vector)
        {
            // Copies the components in index order into a new vector of the same length.
            return new DenseVector(vector.ToArray());
        }

        public static IVector<double> ToDouble(this IVector<int> vector)
        {
            // Only 2 and 3 components have a concrete type; any other count throws
            // IndexOutOfRangeException.
            return vector.Dimensions switch
            {
                2 => new Double2(vector[0], vector[1]),
                3 => new Double3(vector[0], vector[1], vector[2]),
                _ => throw new IndexOutOfRangeException("No concrete class defined with the same amount of dimensions.")
            };
        }

        public static IVector<int> ToInt(this IVector<double> vector)
        {
            // The int casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2; values
            // outside int range do not give a meaningful int.
            return vector.Dimensions switch
            {
                2 => new Int2((int)vector[0], (int)vector[1]),
                3 => new Int3((int)vector[0], (int)vector[1], (int)vector[2]),
                _ => throw new IndexOutOfRangeException("No concrete class defined with the same amount of dimensions.")
            };
        }

        /// <summary>
        /// Converts this <paramref name="vector"/> to a column-matrix.
        /// </summary>
        /// <param name="vector">The vector to convert.</param>
        /// <returns><paramref name="vector"/> in the form of a <see cref="DenseMatrix"/>.</returns>
        public static DenseMatrix ToColumnDenseMatrix(this IVector<double> vector)
        {
            // The components are passed as the one column array, so n components build an n x 1
            // column matrix.
            return MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfColumnArrays(vector.ToArray()) as DenseMatrix;
        }

        /// <summary>
        /// Converts this <paramref name="vector"/> to a row-matrix.
        /// </summary>
        /// <param name="vector">The vector to convert.</param>
        /// <returns><paramref name="vector"/> in the form of a <see cref="DenseMatrix"/>.</returns>
        public static DenseMatrix ToRowDenseMatrix(this IVector<double> vector)
        {
            // The components are passed as the one row array, so n components build a 1 x n row
            // matrix.
            return MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfRowArrays(vector.ToArray()) as DenseMatrix;
        }

        /// <summary>
        /// Passes the library's storage array straight to the Matrix constructor; its layout
        /// depends on how that constructor reads it.
        /// </summary>
        public static Matrix ToMatrix(this DenseMatrix matrix) => new Matrix(matrix.Storage.AsArray());

        public static DenseMatrix ToDenseMatrix(this Matrix matrix) => MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(matrix.ToArray2()) as DenseMatrix;
    }
}

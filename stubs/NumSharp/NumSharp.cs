// Stand-in for NumSharp's np and NDArray: the members 015 calls (np.array of a 2-D double array, np.min along an axis, the element indexer), over MathNet.Numerics matrices.
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace NumSharp
{
    public class NDArray
    {
        private readonly double[] values;
        private readonly Matrix<double> matrix;

        internal NDArray(Matrix<double> matrix) => this.matrix = matrix;
        internal NDArray(double[] values) => this.values = values;

        public NDArray this[int index] => matrix != null ? new NDArray(matrix.Row(index).ToArray()) : new NDArray(new[] { values[index] });

        public static explicit operator double(NDArray array)
        {
            if (array.values == null || array.values.Length != 1)
                throw new InvalidCastException("Only a single element converts to a scalar.");
            return array.values[0];
        }

        internal Matrix<double> Matrix => matrix ?? throw new NotSupportedException("A 2-D array is expected.");
    }

    public static class np
    {
        public static NDArray array(double[,] values) => new NDArray(Matrix<double>.Build.DenseOfArray(values));

        /// <summary>Minimum along an axis: 0 gives the minimum of each column, 1 of each row.</summary>
        public static NDArray min(NDArray a, int axis)
        {
            var m = a.Matrix;
            switch (axis)
            {
                case 0: return new NDArray(m.EnumerateColumns().Select(c => c.Minimum()).ToArray());
                case 1: return new NDArray(m.EnumerateRows().Select(r => r.Minimum()).ToArray());
                default: throw new ArgumentOutOfRangeException(nameof(axis));
            }
        }
    }
}

/*
 * Checks the vector and matrix services built on DefaultModelFactory, the operators on int
 * vectors, and the conversion of a vector to a one-column or one-row matrix.
 */
using BelviLix.AutoDesign.Math.Extensions;
using BelviLix.AutoDesign.Math.Factories;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models;
using BelviLix.AutoDesign.Math.Services;
using Xunit;

namespace Math.Tests
{
    public class MathTests
    {
        [Fact]
        public void VectorAndMatrixArithmeticThroughTheFactory()
        {
            var factory = new DefaultModelFactory();
            var vectors = new VectorMathService(factory);
            IVector<double> sum = vectors.Sum(factory.GetDouble3(1, 2, 3), factory.GetDouble3(3, 2, 1));
            Assert.Equal(new[] { 4.0, 4.0, 4.0 }, sum.ToArray());
            // 1·4 + 2·3 = 10, compared to 9 decimal places. The length of (3, 4) is √(9 + 16) = 5.
            Assert.Equal(10.0, vectors.DotProduct(factory.GetDouble2(1, 2), factory.GetDouble2(4, 3)), 9);
            Assert.Equal(5.0, vectors.Length(factory.GetDouble2(3, 4)), 9);

            var matrices = new MatrixMathService(factory);
            IMatrix m = factory.GetMatrix(new double[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            IMatrix t = matrices.Transpose(m);
            Assert.Equal(3, t.RowCount);
            // The transpose of the 2 by 3 matrix has 3 rows, and t[2, 1] is m[1, 2], which is 6.
            Assert.Equal(6.0, t[2, 1]);
            // The enumerator walks the first index fastest.
            Assert.Equal(new[] { 2.0, 8.0, 4.0, 10.0, 6.0, 12.0 }, matrices.Multiply(m, 2));
        }

        [Fact]
        public void IntVectorsAddIntoDoubleVectorsAndAVectorBecomesAColumnOrARowMatrix()
        {
            Assert.Equal(new[] { 4.0, 6.0 }, (new Int2(1, 2) + new Int2(3, 4)).ToArray());
            // The components are 1−3, 2−4 and 3−3. As with the sum above, the result enumerates as
            // doubles.
            Assert.Equal(new[] { -2.0, -2.0, 0.0 }, (new Int3(1, 2, 3) - new Int3(3, 4, 3)).ToArray());

            IVector<double> vector = new DefaultModelFactory().GetDouble3(1, 2, 3);
            var column = vector.ToColumnDenseMatrix();
            Assert.Equal((3, 1), (column.RowCount, column.ColumnCount));
            var row = vector.ToRowDenseMatrix();
            Assert.Equal((1, 3), (row.RowCount, row.ColumnCount));
        }
    }
}

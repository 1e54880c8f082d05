/*
 * Performs matrix arithmetic on IMatrix models and builds the matrices it returns through the
 * injected model factory. Scalar multiply and divide copy the input and rewrite the copy element
 * by element through a modifiable enumerator, leaving the argument untouched. Transpose fills a
 * new matrix with the row and column counts swapped.
 */
using BelviLix.AutoDesign.Math.Interfaces.Enumerator;
using BelviLix.AutoDesign.Math.Interfaces.Factories;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Interfaces.Services;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace BelviLix.AutoDesign.Math.Services;

/// <inheritdoc cref="IMatrixMathService"/>
public class MatrixMathService : IMatrixMathService
{
    public MatrixMathService(IModelFactory modelFactory)
    {
        ModelFactory = modelFactory;
    }

    private IModelFactory ModelFactory { get; }

    public IMatrix Sum(params IMatrix[] matrices)
    {
        if (matrices == null) throw new ArgumentNullException(nameof(matrices));
        if (matrices.Length == 0) throw new ArgumentNullException(nameof(matrices), "Sum requires at least 1 matrices.");

        throw new NotImplementedException();
    }

    public IMatrix Subtract(IMatrix matrix, params IMatrix[] others)
    {
        if (matrix == null) throw new ArgumentNullException(nameof(matrix));
        if (others == null || others.Length == 0) throw new ArgumentNullException(nameof(others), "Subtraction requires at least 2 matrices.");

        throw new NotImplementedException();
    }

    public IMatrix Multiply(IMatrix matrix, double scalar)
    {
        if (matrix == null) throw new ArgumentNullException(nameof(matrix));

        // ToArray2 already hands back a copy, and the factory's matrix keeps the array it is
        // given, so the result owns its own storage.
        IMatrix result = ModelFactory.GetMatrix((double[,])matrix.ToArray2().Clone());

        // The enumerator allows modifications, so assigning to Current writes the scaled value
        // into the result. For example, scalar 2 turns [[1, 2], [3, 4]] into [[2, 4], [6, 8]].
        IArray2Enumerator<double> enumerator = result.GetEnumerator(true);
        while (enumerator.MoveNext())
        {
            enumerator.Current *= scalar;
        }

        return result;
    }

    public IMatrix Divide(IMatrix matrix, double scalar)
    {
        if (matrix == null) throw new ArgumentNullException(nameof(matrix));
        // A zero divisor is rejected up front instead of filling the result with infinities or
        // NaN.
        if (scalar == 0) throw new ArgumentException("Cannot divide with zero!", nameof(scalar));

        IMatrix result = ModelFactory.GetMatrix((double[,])matrix.ToArray2().Clone());

        IArray2Enumerator<double> enumerator = result.GetEnumerator(true);
        while (enumerator.MoveNext())
        {
            enumerator.Current /= scalar;
        }

        return result;
    }

    public IMatrix Transpose(IMatrix matrix)
    {
        if (matrix == null) throw new ArgumentNullException(nameof(matrix));

        // Dimensions are swapped, so a 2 x 3 input yields a 3 x 2 result.
        IMatrix transposed = ModelFactory.GetMatrix(matrix.ColumnCount, matrix.RowCount);

        IArray2Enumerator<double> enumerator = matrix.GetEnumerator(true);
        while (enumerator.MoveNext())
        {
            // Each element moves to the position with its two indices swapped, so the element at
            // (0, 2) lands at (2, 0).
            transposed[enumerator.Index1, enumerator.Index0] = enumerator.Current;
        }

        return transposed;
    }

    public IMatrix Solve(IMatrix matrix, IVector<double> values)
    {
        if (matrix == null) throw new ArgumentNullException(nameof(matrix));

        Matrix<double> matrix2 = Matrix<double>.Build.DenseOfArray(matrix.ToArray2());
        Matrix<double> matrix3 = new DenseMatrix(matrix.RowCount, matrix.ColumnCount, matrix.ToArray());

        throw new NotImplementedException();
    }

    public IMatrix Inverse(IMatrix matrix)
    {
        throw new NotImplementedException();
    }

    public IMatrix Inverse(IMatrix matrix, out IMatrix inverseIdentity)
    {
        throw new NotImplementedException();
    }
}

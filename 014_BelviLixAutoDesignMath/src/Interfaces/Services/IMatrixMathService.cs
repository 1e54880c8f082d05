using BelviLix.AutoDesign.Math.Interfaces.Models;

namespace BelviLix.AutoDesign.Math.Interfaces.Services
{
    /// <summary>
    /// Contract for matrix arithmetic; every operation takes the matrices as parameters and returns
    /// a result matrix.
    /// </summary>
    internal interface IMatrixMathService
    {
        /// <summary>
        /// Calculates the <see cref="Models.IMatrix"/> summarization of the given <paramref name="matrices"/>.
        /// </summary>
        /// <param name="matrices">The matrices to sum.</param>
        /// <returns>The sum of the given <paramref name="matrices"/>.</returns>
        IMatrix Sum(params IMatrix[] matrices);

        /// <summary>
        /// Calculates the <see cref="Models.IMatrix"/> subtraction of the given <paramref name="matrix"/> and <paramref name="others"/>.
        /// </summary>
        /// <param name="matrix">The main matrix.</param>
        /// <param name="others">The other matrices to subtract from the main matrix.</param>
        /// <returns>The subtraction of the given <paramref name="matrix"/> and <paramref name="others"/>.</returns>
        IMatrix Subtract(IMatrix matrix, params IMatrix[] others);

        /// <summary>
        /// Calculates the <see cref="Models.IMatrix"/> scalar multiplication of the given <paramref name="matrix"/> with <paramref name="scalar"/>.
        /// </summary>
        /// <param name="matrix">The matrix to scale.</param>
        /// <param name="scalar">The scalar to multiply.</param>
        /// <returns><paramref name="matrix"/> multiplied by <paramref name="scalar"/>.</returns>
        IMatrix Multiply(IMatrix matrix, double scalar);

        /// <summary>
        /// Calculates the <see cref="Models.IMatrix"/> division of <paramref name="matrix"/> by <paramref name="scalar"/>.
        /// </summary>
        /// <param name="matrix">The matrix to scale.</param>
        /// <param name="scalar">The scalar to divide.</param>
        /// <returns><paramref name="matrix"/> divided by <paramref name="scalar"/>.</returns>
        IMatrix Divide(IMatrix matrix, double scalar);

        /// <summary>
        /// Gets the transposed <see cref="IMatrix"/>.
        /// </summary>
        /// <param name="matrix">The matrix to transpose.</param>
        /// <returns>The <see cref="IMatrix"/> transposed.</returns>
        IMatrix Transpose(IMatrix matrix);

        /// <summary>
        /// Takes a coefficient matrix and a vector of values and returns a matrix.
        /// </summary>
        IMatrix Solve(IMatrix matrix, IVector<double> values);

        /// <summary>
        /// Gets the inverse <see cref="IMatrix"/> of the given <paramref name="matrix"/>.
        /// </summary>
        /// <param name="matrix">The matrix to inverse.</param>
        /// <returns>The inverse <see cref="IMatrix"/> of <paramref name="matrix"/>.</returns>
        IMatrix Inverse(IMatrix matrix);

        /// <summary>
        /// Gets the inverse <see cref="IMatrix"/> of the given <paramref name="matrix"/>.
        /// </summary>
        /// <param name="matrix">The matrix to inverse.</param>
        /// <param name="inverseIdentity">Gets the inverse identity <see cref="IMatrix"/>.</param>
        /// <returns>The inverse <see cref="IMatrix"/> of <paramref name="matrix"/>.</returns>
        IMatrix Inverse(IMatrix matrix, out IMatrix inverseIdentity);
    }
}

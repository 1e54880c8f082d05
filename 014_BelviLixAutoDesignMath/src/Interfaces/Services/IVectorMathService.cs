using BelviLix.AutoDesign.Math.Interfaces.Models;

namespace BelviLix.AutoDesign.Math.Interfaces.Services
{
    /// <summary>
    /// Contract for vector arithmetic on double and int vectors. Sum and Subtract take any number
    /// of vectors through params; the remaining operations are defined on double vectors only.
    /// Length is left to each implementation, so callers should not assume a particular norm;
    /// Normalize and Divide do not state what happens for a zero-length vector or a zero scalar.
    /// </summary>
    public interface IVectorMathService
    {
        #region Methods
        /// <summary>
        /// Calculates the Euclidean (2-Norm) sum of the given <paramref name="vectors"/>.
        /// </summary>
        /// <param name="vectors">The vectors to sum.</param>
        /// <returns>The sum of the given <paramref name="vectors"/>.</returns>
        IVector<double> Sum(params IVector<double>[] vectors);

        /// <inheritdoc cref="Sum(IVector{double}[])"/>
        IVector<int> Sum(params IVector<int>[] vectors);

        /// <summary>
        /// Calculates the Euclidean (2-Norm) subtraction of the given <paramref name="vector"/> and <paramref name="other"/>.
        /// </summary>
        /// <param name="vector">The main vector.</param>
        /// <param name="other">The other vector to subtract from the main vector.</param>
        /// <returns>The subtraction of the given <paramref name="vector"/> and <paramref name="other"/>.</returns>
        IVector<double> Subtract(IVector<double> vector, params IVector<double>[] other);

        /// <inheritdoc cref="Subtract(IVector{double}, IVector{double}[])"/>
        IVector<int> Subtract(IVector<int> vector, params IVector<int>[] other);

        /// <summary>
        /// Calculates the Euclidean (2-Norm) scalar multiplication of the given <paramref name="vector"/> with <paramref name="scalar"/>.
        /// </summary>
        /// <param name="vector">The vector to scale.</param>
        /// <param name="scalar">The scalar to multiply.</param>
        /// <returns><paramref name="vector"/> multiplied by <paramref name="scalar"/>.</returns>
        IVector<double> Multiply(IVector<double> vector, double scalar);

        /// <summary>
        /// Calculates the Euclidean (2-Norm) division of <paramref name="vector"/> by <paramref name="scalar"/>.
        /// </summary>
        /// <param name="vector">The vector to scale.</param>
        /// <param name="scalar">The scalar to divide.</param>
        /// <returns><paramref name="vector"/> divided by <paramref name="scalar"/>.</returns>
        IVector<double> Divide(IVector<double> vector, double scalar);

        /// <summary>
        /// Calculates the Euclidean (2-Norm) dot product of the given <paramref name="vectorA"/> and <paramref name="vectorB"/>.
        /// </summary>
        /// <param name="vectorA">The main vector.</param>
        /// <param name="vectorB">The other vector.</param>
        /// <returns>The dot product of the given <paramref name="vectorA"/> and <paramref name="vectorB"/>.</returns>
        double DotProduct(IVector<double> vectorA, IVector<double> vectorB);

        /// <summary>
        /// Gets the normalized <see cref="IVector{T}"/> of the given <paramref name="vector"/>.
        /// </summary>
        /// <param name="vector">The vector to normalize.</param>
        /// <returns>The normalized <see cref="IVector{T}"/> of <paramref name="vector"/>.</returns>
        IVector<double> Normalize(IVector<double> vector);

        /// <summary>
        /// Gets the length of the <paramref name="vector"/> in the way of this specific implementation of this particular math module.
        /// </summary>
        /// <param name="vector">The vector to get the length from.</param>
        /// <returns>The length of the <paramref name="vector"/>.</returns>
        double Length(IVector<double> vector);
        #endregion
    }
}

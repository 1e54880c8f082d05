/*
 * Performs vector arithmetic on IVector models. Double operations convert their inputs to Math.NET
 * dense vectors, compute there, and turn the result back into a model through the injected
 * factory's GetVector. Results are therefore limited to the two- and three-component double
 * vectors the factory can build. Integer sum and subtraction instead work in place on a
 * factory-made int vector and check each input's length as they go.
 */
using BelviLix.AutoDesign.Math.Extensions;
using BelviLix.AutoDesign.Math.Interfaces.Factories;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Interfaces.Services;
using MathNet.Numerics.LinearAlgebra.Double;

namespace BelviLix.AutoDesign.Math.Services;

/// <inheritdoc cref="IVectorMathService"/>
public class VectorMathService : IVectorMathService
{
    public VectorMathService(IModelFactory modelFactory)
    {
        ModelFactory = modelFactory;
    }

    private IModelFactory ModelFactory { get; }

    /// <inheritdoc />
    public IVector<double> Sum(params IVector<double>[] vectors)
    {
        if (vectors == null || vectors.Length == 0) throw new ArgumentNullException(nameof(vectors), "Sum requires at least 1 vector.");

        // Starts from a zero vector sized by the first input and adds every input to it. For (1,
        // 2) and (3, 4) the result is (4, 6), returned as a Double2.
        DenseVector sum = new(vectors[0].Dimensions);
        foreach (IVector<double> vector in vectors)
        {
            sum += vector.ToDenseVector();
        }

        return ModelFactory.GetVector<double>(sum.Values);
    }

    /// <inheritdoc />
    public IVector<int> Sum(params IVector<int>[] vectors)
    {
        if (vectors == null || vectors.Length == 0) throw new ArgumentNullException(nameof(vectors), "Sum requires at least 1 vector.");

        int dimensions = vectors[0].Dimensions;
        // The factory's new vector starts at zero, so the first input is added onto zeros rather
        // than copied. An input whose length differs from the first throws before any of its
        // components are added.
        IVector<int> sum = ModelFactory.GetVector<int>(dimensions);
        foreach (IVector<int> vector in vectors)
        {
            if (sum.Dimensions != vector.Dimensions)
                throw new ArgumentException("Vectors are not all same length!");

            for (int i = 0; i < sum.Dimensions; i++)
            {
                sum[i] += vector[i];
            }
        }

        return sum;
    }

    /// <inheritdoc />
    public IVector<double> Subtract(IVector<double> vector, params IVector<double>[] others)
    {
        if (others == null || others.Length == 0) throw new ArgumentNullException(nameof(others), "Subtraction requires at least 2 vectors.");

        // With no first vector, the start is a zero vector sized by the first of the others, so
        // Subtract(null, (1, 2)) gives (-1, -2).
        DenseVector result = vector?.ToDenseVector() ?? new DenseVector(others[0].Dimensions);
        foreach (IVector<double> other in others)
        {
            result -= other.ToDenseVector();
        }

        return ModelFactory.GetVector<double>(result.Values);
    }

    /// <inheritdoc />
    public IVector<int> Subtract(IVector<int> vector, params IVector<int>[] others)
    {
        if (others == null || others.Length == 0) throw new ArgumentNullException(nameof(others), "Subtraction requires at least 2 vectors.");

        int dimensions = others[0].Dimensions;
        IVector<int> result = ModelFactory.GetVector<int>(dimensions);
        // The first vector is copied into the zeroed result only when it is given, and its length
        // must match the first of the others.
        if (vector != null)
        {
            if (result.Dimensions != vector.Dimensions)
                throw new ArgumentException("Vectors are not all same length!");

            for (int i = 0; i < result.Dimensions; i++)
            {
                result[i] = vector[i];
            }
        }

        foreach (IVector<int> other in others)
        {
            if (result.Dimensions != other.Dimensions)
                throw new ArgumentException("Vectors are not all same length!");

            for (int i = 0; i < result.Dimensions; i++)
            {
                result[i] -= other[i];
            }
        }

        return result;
    }

    /// <inheritdoc />
    public IVector<double> Multiply(IVector<double> vector, double scalar)
    {
        if (vector == null) throw new ArgumentNullException(nameof(vector));

        DenseVector result = vector.ToDenseVector() * scalar;

        return ModelFactory.GetVector<double>(result.Values);
    }

    /// <inheritdoc />
    public IVector<double> Divide(IVector<double> vector, double scalar)
    {
        if (vector == null) throw new ArgumentNullException(nameof(vector));
        // A zero divisor is refused before the division would fill the result with infinities or
        // NaN.
        if (scalar == 0) throw new ArgumentException("Cannot divide with zero!", nameof(scalar));

        DenseVector result = vector.ToDenseVector() / scalar;

        return ModelFactory.GetVector<double>(result.Values);
    }

    /// <inheritdoc />
    public double DotProduct(IVector<double> vectorA, IVector<double> vectorB)
    {
        if (vectorA == null) throw new ArgumentNullException(nameof(vectorA));
        if (vectorB == null) throw new ArgumentNullException(nameof(vectorB));

        DenseVector dvA = vectorA.ToDenseVector();
        DenseVector dvB = vectorB.ToDenseVector();

        return dvA.DotProduct(dvB);
    }

    /// <inheritdoc />
    public IVector<double> Normalize(IVector<double> vector)
    {
        // p = 2 is the Euclidean norm, so (3, 4) normalizes to (0.6, 0.8).
        return Normalize(vector, 2);
    }

    /// <inheritdoc />
    public IVector<double> Normalize(IVector<double> vector, double p)
    {
        if (vector == null) throw new ArgumentNullException(nameof(vector));

        // Math.NET divides each component by the vector's p-norm, and the storage array is then
        // handed to the factory as the new model's values.
        MathNet.Numerics.LinearAlgebra.Vector<double> result = vector.ToDenseVector().Normalize(p);

        return ModelFactory.GetVector<double>(result.Storage.AsArray());
    }

    /// <inheritdoc />
    public IVector<double> Normalize(IVector<int> vector)
    {
        // Integer input is converted to doubles first, because normalized components are generally
        // fractional, and then takes the Euclidean default.
        IVector<double> doubles = vector.ToDouble();

        return Normalize(doubles);
    }

    /// <inheritdoc />
    public double Length(IVector<double> vector)
    {
        if (vector == null) throw new ArgumentNullException(nameof(vector));

        DenseVector dv = vector.ToDenseVector();

        // Euclidean length, for example 5 for (3, 4).
        return dv.L2Norm();
    }
}

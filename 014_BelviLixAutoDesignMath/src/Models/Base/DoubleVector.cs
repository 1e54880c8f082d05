namespace BelviLix.AutoDesign.Math.Models.Base;

/// <inheritdoc cref="Interfaces.Models.IVector{T}"/>
public abstract class DoubleVector : Vector<double>, Interfaces.Models.IDoubleVector
{
    public DoubleVector(int dimensions)
        : base(dimensions)
    {
    }

    /// <summary>
    /// Adds vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public static DoubleVector operator +(DoubleVector a, DoubleVector b)
    {
        // Both arrays are read before any work so null or size errors throw before a result is
        // built.
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        double[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result has the same concrete type as a, e.g. Double3, which needs a public
        // parameterless constructor.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] + b[i];
        }

        return result;
    }

    /// <summary>
    /// Adds vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public static DoubleVector operator +(DoubleVector a, IntVector b)
    {
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        int[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result keeps a's double type; int components are widened when added.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] + b[i];
        }

        return result;
    }

    /// <summary>
    /// Adds vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    public static DoubleVector operator +(IntVector a, DoubleVector b) => b + a;

    /// <summary>
    /// Subtracts vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public static DoubleVector operator -(DoubleVector a, DoubleVector b)
    {
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        double[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result has the same concrete type as a, so subtracting two Double2 values gives a
        // Double2.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] - b[i];
        }

        return result;
    }

    /// <summary>
    /// Subtracts vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public static DoubleVector operator -(DoubleVector a, IntVector b)
    {
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        int[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result keeps a's double type; int components of b are widened when subtracted.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] - b[i];
        }

        return result;
    }

    /// <summary>
    /// Subtracts vectors <paramref name="a"/> and <paramref name="b"/>.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="b">Second vector</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public static DoubleVector operator -(IntVector a, DoubleVector b)
    {
        int[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        double[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result takes b's type, since b is the only double vector and the result must hold
        // doubles.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(b.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] - b[i];
        }

        return result;
    }

    /// <summary>
    /// Multiplies vector by a scalar.
    /// </summary>
    /// <remarks>
    /// Scale => (vector <015Epy4RH:*/> scalar)
    /// </remarks>
    /// <param name="a">Vector.</param>
    /// <param name="scalar">Scalar.</param>
    /// <returns></returns>
    public static DoubleVector operator *(DoubleVector a, double scalar)
    {
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        // The result is a new vector of a's concrete type; a itself is left unchanged.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < arrayA.Length; i++)
        {
            result[i] = a[i] * scalar;
        }

        return result;
    }

    /// <summary>
    /// Multiplies vector by a scalar.
    /// </summary>
    /// <remarks>
    /// Scale => (vector <015Epy4RH:*/> scalar)
    /// </remarks>
    /// <param name="scalar">Scalar.</param>
    /// <param name="a">Vector.</param>
    /// <returns></returns>
    public static DoubleVector operator *(double scalar, DoubleVector a) => a * scalar;

    /// <summary>
    /// Divides vector by a scalar.
    /// </summary>
    /// <remarks>
    /// Downscale => (vector / scalar)
    /// </remarks>
    /// <param name="a">Vector.</param>
    /// <param name="scalar">Scalar.</param>
    /// <returns></returns>
    public static DoubleVector operator /(DoubleVector a, double scalar)
    {
        double[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        // No zero check is made here; IEEE division by zero yields infinity or NaN components.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < arrayA.Length; i++)
        {
            result[i] = a[i] / scalar;
        }

        return result;
    }

}

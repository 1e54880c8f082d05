namespace BelviLix.AutoDesign.Math.Models.Base;

/// <inheritdoc cref="Interfaces.Models.IVector{T}"/>
public abstract class IntVector : Vector<int>, Interfaces.Models.IIntVector
{
    public IntVector(int dimensions)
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
    public static DoubleVector operator +(IntVector a, IntVector b)
    {
        int[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        int[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result is created from a's concrete type and cast to DoubleVector, so a must create
        // an instance that is a DoubleVector.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] + b[i];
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
    public static DoubleVector operator -(IntVector a, IntVector b)
    {
        int[] arrayA = a?.ToArray() ?? throw new ArgumentNullException(nameof(a));
        int[] arrayB = b?.ToArray() ?? throw new ArgumentNullException(nameof(a));

        int dimensions = arrayA.Length;
        if (dimensions != arrayB.Length)
            throw new ArgumentException($"Vectors are different sizes ({dimensions} != {arrayB.Length})");

        // The result is created from a's concrete type and cast to DoubleVector, so a must create
        // an instance that is a DoubleVector.
        DoubleVector result = (DoubleVector)Activator.CreateInstance(a.GetType())!;
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] - b[i];
        }

        return result;
    }
}

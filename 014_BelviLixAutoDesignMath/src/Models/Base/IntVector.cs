using BelviLix.AutoDesign.Math.Extensions;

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

        // The result is the double vector of a's size (Int2 gives Double2, Int3 gives Double3).
        DoubleVector result = (DoubleVector)a.ToDouble();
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

        // The result is the double vector of a's size (Int2 gives Double2, Int3 gives Double3).
        DoubleVector result = (DoubleVector)a.ToDouble();
        for (int i = 0; i < dimensions; i++)
        {
            result[i] = a[i] - b[i];
        }

        return result;
    }
}

/*
 * Creates the concrete vector and matrix models behind their interfaces, so callers such as the
 * math services never construct them directly. The generic GetVector overloads choose the concrete
 * type from the element type's runtime name and the length. The values overload builds on the
 * length overload and then fills the vector by index.
 */
using BelviLix.AutoDesign.Math.Interfaces.Factories;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models;

namespace BelviLix.AutoDesign.Math.Factories;

/// <inheritdoc cref="IModelFactory"/>
public class DefaultModelFactory : IModelFactory
{
    /// <inheritdoc />
    public IInt2 GetInt2()
    {
        return new Int2();
    }

    /// <inheritdoc />
    public IInt2 GetInt2(int x, int y)
    {
        return new Int2(x, y);
    }

    /// <inheritdoc />
    public IInt3 GetInt3()
    {
        return new Int3();
    }

    /// <inheritdoc />
    public IInt3 GetInt3(int x, int y, int z)
    {
        return new Int3(x, y, z);
    }

    /// <inheritdoc />
    public IVector<T> GetVector<T>(int length)
    {
        // The key is the CLR short type name plus the length. For example, T = double with length
        // 3 gives "Double 3", which maps to Double3; int maps to "Int32".
        string type = $"{typeof(T).Name} {length}";
        switch (type)
        {
            case "Double 2":
                return (IVector<T>)GetDouble2();
            case "Double 3":
                return (IVector<T>)GetDouble3();
            case "Int32 2":
                return (IVector<T>)GetInt2();
            case "Int32 3":
                return (IVector<T>)GetInt3();
            // Any other element type or length ends here, such as float, 4 components or an empty
            // array.
            default:
                throw new IndexOutOfRangeException();
        }
    }

    /// <inheritdoc />
    public IVector<T> GetVector<T>(params T[] values)
    {
        if (values == null) throw new ArgumentNullException(nameof(values));

        int length = values.Length;
        // The array's length picks the model, so GetVector(1.5, 2.5) yields a Double2 with X = 1.5
        // and Y = 2.5.
        IVector<T> vector = GetVector<T>(length);

        for (int i = 0; i < length; i++)
        {
            vector[i] = values[i];
        }

        return vector;
    }

    /// <inheritdoc />
    public IDouble2 GetDouble2()
    {
        return new Double2();
    }

    /// <inheritdoc />
    public IDouble2 GetDouble2(double x, double y)
    {
        return new Double2(x, y);
    }

    /// <inheritdoc />
    public IDouble3 GetDouble3()
    {
        return new Double3();
    }

    /// <inheritdoc />
    public IDouble3 GetDouble3(double x, double y, double z)
    {
        return new Double3(x, y, z);
    }

    /// <inheritdoc />
    public IMatrix GetMatrix(int rows, int columns)
    {
        return new Matrix(rows, columns);
    }

    /// <inheritdoc />
    public IMatrix GetMatrix(double[,] values)
    {
        return new Matrix(values);
    }
}

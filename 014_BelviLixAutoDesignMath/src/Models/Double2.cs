/*
 * A two-component double vector whose X and Y read and write indices 0 and 1 of the DoubleVector
 * storage.
 */
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models.Base;

namespace BelviLix.AutoDesign.Math.Models;

/// <inheritdoc cref="IDouble2"/>
public class Double2 : DoubleVector, IDouble2
{
    public Double2()
        : base(2)
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so the two-slot storage exists before the setters
    /// write into it.
    /// </summary>
    public Double2(double x, double y)
        : this()
    {
        X = x;
        Y = y;
    }

    /// <inheritdoc />
    public double X
    {
        get => this[0];
        set => this[0] = value;
    }

    /// <inheritdoc />
    public double Y
    {
        get => this[1];
        set => this[1] = value;
    }
}

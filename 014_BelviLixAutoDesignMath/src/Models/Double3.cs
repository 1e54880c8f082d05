/*
 * A three-component double vector whose X, Y and Z read and write indices 0, 1 and 2 of the
 * DoubleVector storage.
 */
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models.Base;

namespace BelviLix.AutoDesign.Math.Models;

/// <inheritdoc cref="IDouble3"/>
public class Double3 : DoubleVector, IDouble3
{
    public Double3()
        : base(3)
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so the three-slot storage exists before X, Y and Z
    /// are written.
    /// </summary>
    public Double3(double x, double y, double z)
        : this()
    {
        X = x;
        Y = y;
        Z = z;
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

    /// <inheritdoc />
    public double Z
    {
        get => this[2];
        set => this[2] = value;
    }
}

/*
 * A three-component integer vector whose X, Y and Z read and write indices 0, 1 and 2 of the
 * IntVector storage.
 */
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models.Base;

namespace BelviLix.AutoDesign.Math.Models;

/// <inheritdoc cref="IInt3"/>
public class Int3 : IntVector, IInt3
{
    public Int3()
        : base(3)
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so all three slots exist before X, Y and Z are
    /// written.
    /// </summary>
    public Int3(int x, int y, int z)
        : this()
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <inheritdoc />
    public int X
    {
        get => this[0];
        set => this[0] = value;
    }

    /// <inheritdoc />
    public int Y
    {
        get => this[1];
        set => this[1] = value;
    }

    /// <inheritdoc />
    public int Z
    {
        get => this[2];
        set => this[2] = value;
    }
}

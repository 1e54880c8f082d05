/*
 * A two-component integer vector whose X and Y read and write indices 0 and 1 of the IntVector
 * storage.
 */
using BelviLix.AutoDesign.Math.Interfaces.Models;
using BelviLix.AutoDesign.Math.Models.Base;

namespace BelviLix.AutoDesign.Math.Models;

/// <inheritdoc cref="Interfaces.Models.IInt2"/>
public class Int2 : IntVector, IInt2
{
    public Int2()
        : base(2)
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so both slots exist before the setters run.
    /// </summary>
    public Int2(int x, int y)
        : this()
    {
        X = x;
        Y = y;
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
}

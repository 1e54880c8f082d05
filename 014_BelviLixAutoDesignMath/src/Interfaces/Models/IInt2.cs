namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a two-component integer vector.
    /// </summary>
    public interface IInt2 : IVector2<int>, IIntVector
    {
    }
}

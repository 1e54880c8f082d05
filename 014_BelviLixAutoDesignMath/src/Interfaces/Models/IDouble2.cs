namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a two-component double vector.
    /// </summary>
    public interface IDouble2 : IVector2<double>, IDoubleVector
    {
    }
}

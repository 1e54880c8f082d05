namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a three-component double vector.
    /// </summary>
    public interface IDouble3 : IVector3<double>, IDoubleVector
    {
    }
}

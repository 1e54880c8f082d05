namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a vector of double components.
    /// </summary>
    public interface IDoubleVector : IVector<double>
    {
    }
}

namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a vector of integer components.
    /// </summary>
    public interface IIntVector : IVector<int>
    {
    }
}

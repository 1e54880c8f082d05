namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a three-component integer vector.
    /// </summary>
    public interface IInt3 : IVector3<int>, IIntVector
    {
    }
}

namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a vector with two-components (x and y).
    /// </summary>
    /// <typeparam name="T">The type of the components (x and y).</typeparam>
    public interface IVector2<T> : IVector<T>
    {
        /// <summary>
        /// Gets or sets the value of the X-component.
        /// </summary>
        T X { get; set; }

        /// <summary>
        /// Gets or sets the value of the Y-component.
        /// </summary>
        T Y { get; set; }
    }
}

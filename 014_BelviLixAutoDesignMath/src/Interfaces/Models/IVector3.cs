using System;

namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a vector with three-components (x,y and z).
    /// </summary>
    /// <typeparam name="T">The type of the components (x,y and z).</typeparam>
    public interface IVector3<T> : IVector<T>
    {
        /// <summary>
        /// Gets or sets the value of the X-component.
        /// </summary>
        T X { get; set; }

        /// <summary>
        /// Gets or sets the value of the Y-component.
        /// </summary>
        T Y { get; set; }

        /// <summary>
        /// Gets or sets the value of the Z-component.
        /// </summary>
        T Z { get; set; }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a vector of arbitrary length.
    /// </summary>
    /// <typeparam name="T">The type of the vector components.</typeparam>
    public interface IVector<T> : IEnumerable<T>
    {
        /// <summary>
        /// Gets or sets the value of the <paramref name="index"/>-component.
        /// </summary>
        /// <param name="index">The component to get or set.</param>
        T this[int index] { get; set; }

        /// <summary>
        /// Gets the type of the vector components represented by a <see cref="Type"/>.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Gets the amount of components of this vector.
        /// </summary>
        int Dimensions { get; }

        /// <summary>
        /// Converts this <see cref="IVector{T}"/> into an array of <typeparamref name="T"/>.
        /// </summary>
        /// <returns>This class in the form of the array of <typeparamref name="T"/>.</returns>
        T[] ToArray();

        /// <summary>
        /// Checks if this instance equals <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The other vector to compare with this instance.</param>
        /// <returns><see langword="true"/> if this instance equals <paramref name="other"/>; otherwise, <see langword="false"/>.</returns>
        bool Equals(IVector<T> other);
    }
}

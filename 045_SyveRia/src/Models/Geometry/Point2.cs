using System.Diagnostics;

namespace SyveRia.Models.Geometry
{
    /// <summary>
    /// A 2D-point with a custom type for its <see cref="X"/> and <see cref="Y"/> coordinates.
    /// </summary>
    [DebuggerDisplay("({X}, {Y})")]
    public class Point2<T>
    {
        /// <inheritdoc cref="Point2{T}"/>
        public Point2(T x, T y) { X = x; Y = y; }

        #region X

        /// <summary>
        /// The X-coordinate.
        /// </summary>
        public T X { get; set; }

        #endregion

        #region Y

        /// <summary>
        /// The Y-coordinate.
        /// </summary>
        public T Y { get; set; }

        #endregion
    }
}

using System.Diagnostics;

namespace SyveRia.Models.Geometry
{
    /// <summary>
    /// A 3D-point with a custom type for its <see cref="X"/>, <see cref="Y"/> and <see cref="Z"/> coordinates.
    /// </summary>
    [DebuggerDisplay("({X}, {Y}, {Z})")]
    public class Point3<T>
    {
        /// <inheritdoc cref="Point3{T}" />
        public Point3(T x, T y, T z) { X = x; Y = y; Z = z; }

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

        #region Z

        /// <summary>
        /// The Z-coordinate.
        /// </summary>
        public T Z { get; set; }

        #endregion

        /// <inheritdoc />
        public Point3() { }
    }
}

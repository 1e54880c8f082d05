using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Converts points between coordinate spaces with separate 2D and 3D element types.
    /// </summary>
    public interface IPointConverter<TPoint2, TPoint3>
    {

        /// <summary>
        ///     Converts given <paramref name="point"/> from one coordinate space to another.
        /// </summary>
        /// <param name="point">Point to convert.</param>
        /// <returns>Point in new coordinate space.</returns>
        Point3<TPoint3> ConvertToPoint3(Point3<TPoint3> point);

        /// <summary>
        ///     Converts given <paramref name="point"/> from one coordinate space to another.
        /// </summary>
        /// <param name="point">Point to convert.</param>
        /// <returns>Point in new coordinate space.</returns>
        Point2<TPoint2> ConvertToPoint2(Point2<TPoint2> point);
    }
}

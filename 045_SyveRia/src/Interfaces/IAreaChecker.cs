using MathNet.Spatial.Euclidean;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Containment checks used to filter points by floor area and height.
    /// </summary>
    public interface IAreaChecker
    {
        /// <summary>
        ///      Checks is the point located inside the area.
        /// </summary>
        /// <param name="area">Area to check from</param>
        /// <param name="point">Point to check</param>
        /// <returns></returns>
        bool PointIsInsideArea(Polygon2D area, Point2D point);

        /// <summary>
        ///      Checks is the height in allowed height range.
        /// </summary>
        /// <param name="height">Height to check.</param>
        /// <param name="minHeight">Minimum height.</param>
        /// <param name="maxHeight">Maximum height.</param>
        /// <returns></returns>
        bool PointIsInsideHeightRange(double height, double? minHeight, double? maxHeight);
    }
}

namespace MathNet.Spatial.Euclidean
{
    /// <summary>
    /// The one-argument closest-point call the routing code makes on a line.
    /// </summary>
    public static class Line2DExtensions
    {
        /// <summary>
        /// The point of the (infinite) line through the line's two points that is closest to p.
        /// </summary>
        public static Point2D ClosestPointTo(this Line2D line, Point2D p) => line.ClosestPointTo(p, false);
    }
}

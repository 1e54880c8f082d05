/*
 * Computes a polygon's axis-aligned bounding box, returned as its width and height plus its
 * lower-left corner.
 */
namespace SyveRia.Adapter.Extensions.MathNetNumerics;

using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;

public static class Polygon2DExtensions
{
    public static (Point2D Size, Point2D Offset) GetSizeAndOffset(this Polygon2D polygon)
    {
        // Example: vertices (1,2), (4,3) and (2,7) give size (3,5) and offset (1,2). A polygon
        // with no vertices makes Min throw InvalidOperationException.
        List<double> xValues = polygon.Vertices.ToList().ConvertAll(v => v.X);
        (double Min, double Max) xBounds = (xValues.Min(), xValues.Max());
        List<double> yValues = polygon.Vertices.ToList().ConvertAll(v => v.Y);
        (double Min, double Max) yBounds = (yValues.Min(), yValues.Max());

        return (new Point2D(xBounds.Max - xBounds.Min, yBounds.Max - yBounds.Min), new Point2D(xBounds.Min, yBounds.Min));
    }
}

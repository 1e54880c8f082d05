/*
 * Maps model points to display coordinates and back: subtract the origin, scale by factor, add the
 * offset, and mirror Y against height.
 */
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.Preview.Interfaces;

namespace UnderfloorHeating.Preview.Services
{
    public class DisplayCoordinateConverter : IDisplayCoordinateConverter
    {
        public Point2D ConvertToDisplayCoordinates(Point2D point, double factor, Point2D originPoint, double height, double offset)
        {
            return new Point2D((point.X - originPoint.X) * factor + offset, height - (point.Y - originPoint.Y) * factor - offset);
        }

        public Point2D ConvertToAbsoluteCoordinates(Point2D point, double factor, Point2D originPoint, double height, double offset)
        {
            // Exact inverse, so factor must be nonzero; e.g. origin (1,1), factor 10, height 200
            // and offset 5 map (5,3) to (45,175) and back.
            return new Point2D((point.X - offset) / factor + originPoint.X, originPoint.Y - (point.Y - height + offset) / factor);
        }
    }
}

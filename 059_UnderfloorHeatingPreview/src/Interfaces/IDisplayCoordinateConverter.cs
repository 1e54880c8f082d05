/*
 * Declares conversion of points both ways between absolute and display coordinates. Only the
 * absolute direction lets offset default to zero.
 */
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.Preview.Interfaces
{
    public interface IDisplayCoordinateConverter
    {
        Point2D ConvertToDisplayCoordinates(Point2D point, double factor, Point2D originPoint, double height, double offset);
        Point2D ConvertToAbsoluteCoordinates(Point2D point, double factor, Point2D originPoint, double height, double offset = 0);
    }
}

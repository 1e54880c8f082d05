/*
 * Extends the int/double point converter so a point can be converted to the midpoint of its cell.
 */
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    public interface IAbsolutePointToAbsoluteCellMidPointConverter : IPointConverter<int, double>
    {
        Point3<double> ConvertToEquivalentCellMidPoint3(Point3<double> point);
        Point2<int> ConvertToEquivalentCellMidPoint2(Point2<int> point);
    }
}

using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Services.Routers.DynamicPath
{
    /// <summary>
    /// Point converter of the dynamic-position router: it has no cells, so every point stays as it is.
    /// </summary>
    public class DynamicRouterPointConverter : IAbsolutePointToAbsoluteCellMidPointConverter
    {
        public Point3<double> ConvertToEquivalentCellMidPoint3(Point3<double> point) => point;

        public Point2<int> ConvertToEquivalentCellMidPoint2(Point2<int> point) => point;

        public Point3<double> ConvertToPoint3(Point3<double> point) => point;

        public Point2<int> ConvertToPoint2(Point2<int> point) => point;
    }
}

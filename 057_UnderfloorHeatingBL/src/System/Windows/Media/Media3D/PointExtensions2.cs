/*
 * Extension methods on MathNet Point3D, declared in a WPF-named namespace. One converts the point
 * to a Point3 of double; the other builds a new Point3D with the same coordinates.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;

namespace System.Windows.Media.Media3D
{
    public static class PointExtensions2
    {
        public static Point3<double> GetPoint3D(this MathNet.Spatial.Euclidean.Point3D point)
        {
            return new Point3<double>(point.X, point.Y, point.Z);
        }

        public static MathNet.Spatial.Euclidean.Point3D GetEuclideanPoint3D(this MathNet.Spatial.Euclidean.Point3D point)
        {
            return new MathNet.Spatial.Euclidean.Point3D(point.X, point.Y, point.Z);
        }
    }
}

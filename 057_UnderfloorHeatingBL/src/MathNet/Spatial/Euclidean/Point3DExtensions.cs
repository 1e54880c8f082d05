/*
 * Copies the X, Y and Z of a MathNet Point3D into a Point3 of double.
 */
using SyveRia.Models.Geometry;

namespace MathNet.Spatial.Euclidean
{
    public static class Point3DExtensions
    {
        public static Point3<double> GetPoint3D(this Point3D point)
        {
            return new Point3<double>(point.X, point.Y, point.Z);
        }
    }
}

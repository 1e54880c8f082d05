/*
 * Extends the generic double-precision Point3 so it converts to a MathNet.Spatial Point3D with the
 * same X, Y and Z.
 */
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Adapter.Extensions.Legacy;

public static class Point3Extensions
{
    public static Point3D ToPoint3D(this Point3<double> point) 
        => new Point3D(point.X, point.Y, point.Z);
}

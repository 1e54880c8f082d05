/*
 * Copies the X, Y and Z of an AutoDesign vector into either a legacy Point3 or a MathNet Point3D.
 */
using SyveRia.Models.Geometry;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MathNet.Spatial.Euclidean;
using Point3 = SyveRia.Models.Geometry.Point3<double>;

namespace SyveRia.Adapter.Extensions.MAD;

public static class Vector3Extensions
{
    public static Point3 ToPoint3(this IVector3 vector)
    {
        return new(vector.X, vector.Y, vector.Z);
    }

    public static Point3D ToPoint3D(this IVector3 vector)
    {
        return new(vector.X, vector.Y, vector.Z);
    }
}

/*
 * Builds a MathNet Point3D from a three-component vector interface by copying its X, Y and Z
 * values.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MathNet.Spatial.Euclidean;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MAD
{
    static class Vector3Extensions
    {
        public static Point3D ToPoint3D(this IVector3 vector)
        {
            return new Point3D(vector.X, vector.Y, vector.Z);
        }
    }
}

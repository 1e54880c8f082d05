using System;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Extensions.MathNet
{
    public static class Vector3DExtensions
    {
        /// <summary>The vector lifted into 3D at the given Z component.</summary>
        public static Vector3D ToVector3D(this Vector2D vector, double z) => new Vector3D(vector.X, vector.Y, z);

        /// <summary>The direction lifted into the XY plane of 3D.</summary>
        public static UnitVector3D ToUnitVector3D(this Vector2D vector) => new Vector3D(vector.X, vector.Y, 0).Normalize();

        /// <summary>The sum of the absolute components.</summary>
        public static double ManhattanDistance(this Vector3D vector) => Math.Abs(vector.X) + Math.Abs(vector.Y) + Math.Abs(vector.Z);
    }
}

using System;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Extensions.MathNet
{
    public static class Vector3DExtensions
    {
        /// <summary>The sum of the absolute components.</summary>
        public static double ManhattanDistance(this Vector3D vector) => Math.Abs(vector.X) + Math.Abs(vector.Y) + Math.Abs(vector.Z);
    }
}

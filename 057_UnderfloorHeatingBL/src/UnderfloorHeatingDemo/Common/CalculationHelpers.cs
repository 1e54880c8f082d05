using System;
using ClipperLib;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeatingDemo.Common
{
    public static class CalculationHelpers
    {
        /// <summary>
        /// Calculate water velocity in a pipe
        /// </summary>
        /// <param name="diameterMm">Diameter in mm</param>
        /// <param name="flowLs">Flow in l/s</param>
        /// <returns>Velocity</returns>
        public static double CalculateVelocity(double diameterMm, double flowLs)
        {
            // Converts the diameter in mm to a radius in metres (divide by 2000) and the flow in
            // l/s to m³/s (divide by 1000), giving m/s. For example, 16 mm and 0.1 l/s give about
            // 0.497 m/s.
            double area = Math.PI * Math.Pow(diameterMm / 2000.0, 2);
            return flowLs / 1000.0 / area;
        }
    }
}

/*
 * Pairs a normalized space with its original, the rotation angle in degrees between them, and the
 * 2D rotation matrices that map points in each direction.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using SyveRia.Models;

namespace UnderfloorHeating.BL.Models
{
    public class AutoRouterSpaceNormalizationResult
    {
        public AutoRouterSpace NormalizedSpace { get; set; }
        public AutoRouterSpace OriginalSpace { get; set; }
        public double RotationAngleDeg { get; set; }
        public DenseMatrix RotationMatrix2DFromOriginalToNormalizedSpace { get; set; }
        public DenseMatrix RotationMatrix2DFromNormalizedToOriginalSpace { get; set; }
    }
}

/*
 * Normalizes a space for one room, then maps points back to the original space using the result
 * that normalization returned.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IAutoRouterSpaceNormalizationService
    {
        AutoRouterSpaceNormalizationResult NormalizeSpace(AutoRouterSpace space, AutoRouterRoom room);
        Point2D GetPointInOriginalSpace(Point2D point, AutoRouterSpaceNormalizationResult normalizationResult);
    }
}

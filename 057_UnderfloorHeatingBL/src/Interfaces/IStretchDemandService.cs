using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System.Collections.Generic;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    /// <summary>
    /// Service, der zu einer 2D-Route die Segmente bestimmt, die aufgestretchtn werden können/müssen
    /// </summary>
    public interface IStretchDemandService
    {
        /// <summary>
        /// Takes the supply route and return route as grid cells together with the room outline.
        /// </summary>
        List<SegmentDemandingStretch> GetSegmentsDemandingStretch(
            List<Int2> route,
            List<Int2> returnRoute,
            TravelingSalesManGrid2D grid,
            Polygon2D roomShape
        );
    }
}

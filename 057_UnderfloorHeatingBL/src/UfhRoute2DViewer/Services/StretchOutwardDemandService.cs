/*
 * Implements the stretch-demand interface by returning an empty list whatever route, return route,
 * grid and room shape are given, so no segment is marked for stretching.
 */
using System.Collections.Generic;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;

namespace UfhRoute2DViewer.Services
{
    public class StretchOutwardDemandService : IStretchDemandService
    {
        public List<SegmentDemandingStretch> GetSegmentsDemandingStretch(List<Int2> route, List<Int2> returnRoute, TravelingSalesManGrid2D grid, Polygon2D roomShape)
        {
            return new List<SegmentDemandingStretch>();
        }
    }
}

/*
 * Builds a closed outline around a polyline of points. The points are first truncated to integer
 * coordinates. The adjacent-point provider is then called with true and with false to get two
 * offset sides at half the size plus the offset, and two more calls add a point pair at each end.
 * The topLeft list followed by the reversed bottomLeft list forms the ring, returned as Point2D
 * values.
 */
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class PolygonRoutingAreaService : IRoutingAreaService
    {
        private readonly IAdjacentRoutePointProviderService _adjacentRoutePointProviderService;

        public PolygonRoutingAreaService(IAdjacentRoutePointProviderService adjacentRoutePointProviderService)
        {
            _adjacentRoutePointProviderService = adjacentRoutePointProviderService;
        }

        public List<Point2D> GetRoutingAreaByPoints(List<Point2D> points, double size, double offset)
        {
            // Example: size 4 and offset 1 give a width of 3.
            var width = size / 2 + offset;

            // The int cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            var polygonToCreateBoundsFrom = points.Select(p2d => new Int2((int) p2d.X, (int) p2d.Y)).ToList();

            var topLeft = _adjacentRoutePointProviderService.GetAdjacentPoints(polygonToCreateBoundsFrom, null, true, width);
            var bottomLeft = _adjacentRoutePointProviderService.GetAdjacentPoints(polygonToCreateBoundsFrom, null, false, width);
            var first3Points = new List<Int2>(3) { topLeft.First(), polygonToCreateBoundsFrom.First(), bottomLeft.First() };
            // The start cap is computed from the first point of each side around the first input
            // point, and its first and last results are prepended to the two sides.
            var leftMiddlePoint = _adjacentRoutePointProviderService.GetAdjacentPoints(first3Points, null, false, width);
            topLeft.Insert(0, leftMiddlePoint.First());
            bottomLeft.Insert(0, leftMiddlePoint.Last());

            var last3Points = new List<Int2>(3) { topLeft.Last(), polygonToCreateBoundsFrom.Last(), bottomLeft.Last() };
            // The end cap works the same way from the last points, but it calls the provider with
            // true and appends to the sides.
            var endMiddlePoint = _adjacentRoutePointProviderService.GetAdjacentPoints(last3Points, null, true, width);
            topLeft.Add(endMiddlePoint.First());
            bottomLeft.Add(endMiddlePoint.Last());

            // The capacity is only an initial size hint, and the list grows past it if the sides
            // hold more points.
            var retVal = new List<Point2D>(points.Count * 2);
            retVal.AddRange(topLeft.Select(pInt2 => new Point2D(pInt2.X, pInt2.Y)));
            // The reversal makes the ring run out along one side and back along the other.
            bottomLeft.Reverse();
            retVal.AddRange(bottomLeft.Select(pInt2 => new Point2D(pInt2.X, pInt2.Y)));

            return retVal;
        }
    }
}

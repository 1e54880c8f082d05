/*
 * Orders radiators into a loop that follows the outline of the building, then prices that loop by
 * routing pipes through the space. InferRadiatorOrdering builds a convex hull around all room area
 * points. It projects each radiator that is not fixed onto the hull and walks the hull edges in
 * both directions, starting near the last fixed radiator or the start point. CreateOrderedRoute
 * then routes each of the two orders, and the caller gets the cheaper one first. The fixed
 * radiators keep their given order at the front of both orders.
 */
using SyveRia.Extensions;
using SyveRia.Extensions.MathNet;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;

namespace RadiatorConnections.BL.Services.Internal
{
    internal class RadiatorCircleOrderingService : IRadiatorOrderingService
    {
        private readonly IRouteToNeighborFinderService _routeToNeighborFinderService;
        private readonly IRouteOptionsProviderService _routeOptionsProviderService;
        private readonly INeighborPointService _neighborPointPointService;

        public RadiatorCircleOrderingService(
            INeighborPointService neighborPointService,
            IRouteToNeighborFinderService routeToNeighborFinderService,
            IRouteOptionsProviderService routeOptionsProviderService)
        {
            _neighborPointPointService = neighborPointService;
            _routeToNeighborFinderService = routeToNeighborFinderService;
            _routeOptionsProviderService = routeOptionsProviderService;
        }

        /// <summary>
        /// The first numberOfFixedRads radiators are kept in their given order, and only the
        /// remaining radiators are placed by walking the hull.
        /// </summary>
        public (RadiatorOrderingResult TrueOrder, RadiatorOrderingResult ShortestOrder) InferRadiatorOrdering(
            List<Radiator> radiators,
            RadiatorOrderingData data,
            int numberOfFixedRads = 0)
        {
            // The hull is built from every area point of every room, so its edges bound the whole
            // space, not any single room.
            var polygon = Polygon2D.GetConvexHullFromPoints(data.Space.Rooms
                .SelectMany(r => r.AreaPoints.Select(ap => ap.ToPoint2D())), true);

            var fixedRadiators = radiators.Take(numberOfFixedRads).ToList();

            var nearestToRadiatorDict = GetSurroundingPolygonIntersections(radiators.Where(r => fixedRadiators.All(or => or.Id != r.Id)).ToList(), polygon);

            var lastPosOfFixedRadiators = fixedRadiators.Any()
                ? fixedRadiators.Last().CenterPosition.ToPoint2D()
                : data.StartPoint.Point2D;

            var sortedPolyVertices = GetSortedPolygonVerticesByRouteRefPoint(polygon, lastPosOfFixedRadiators);
            // Repeating the first point closes the loop, so the pairwise step below also yields
            // the edge back to the starting point.
            sortedPolyVertices.Add(sortedPolyVertices.First());

            if (fixedRadiators.Count == radiators.Count)
            {
                // With nothing left to place there is no alternative direction to compare, so the
                // second result is null.
                return (CreateOrderedRoute(fixedRadiators, data), null);
            }

            //find radiator for each edge
            Func<List<Point2D>, List<Radiator>> FindRadsForEdges = vertices =>
            {
                // Each consecutive vertex pair becomes one edge, walked in list order. A radiator
                // is taken for an edge when its projected point lies within 0.001 of that edge,
                // and radiators on the same edge are ordered from the edge's start. DistinctBy
                // keeps only the first occurrence, for a point that touches two edges at a shared
                // vertex.
                return vertices.Pairwise((v1, v2) => new LineSegment2D(v1, v2))
                .SelectMany(seg =>
                {
                    var relevantRads = new List<Guid>();
                    foreach (var rId in nearestToRadiatorDict)
                    {
                        if (seg.DistanceTo(rId.Value) < 0.001)
                            relevantRads.Add(rId.Key);
                    }

                    //order relevant rads based on distance to start of edge.
                    relevantRads = relevantRads.OrderBy(rg => nearestToRadiatorDict[rg].DistanceTo(seg.StartPoint)).ToList();

                    return relevantRads;
                })
                .Select(rg => radiators.First(r => r.Id.Equals(rg)))
                .DistinctBy(r => r.Id)
                .ToList();
            };

            var radsDeterminedFromVertices = FindRadsForEdges(sortedPolyVertices);

            // Reversing the closed list walks the same hull the other way round from the same
            // starting point.
            sortedPolyVertices.Reverse();

            var radsDeterminedFromReverseVertices = FindRadsForEdges(sortedPolyVertices);

            var wayFromLast = CreateOrderedRoute(new List<Radiator>(fixedRadiators.Concat(radsDeterminedFromVertices)), data);
            var wayFromLastReversed = CreateOrderedRoute(new List<Radiator>(fixedRadiators.Concat(radsDeterminedFromReverseVertices)), data);

            // On equal costs the reversed order is returned first, because the comparison is
            // strict.
            return wayFromLast.Cost < wayFromLastReversed.Cost ? (wayFromLast, wayFromLastReversed) : (wayFromLastReversed, wayFromLast);
        }

        private RadiatorOrderingResult CreateOrderedRoute(List<Radiator> orderedRadiators, RadiatorOrderingData data)
        {
            // The start target is put at index 0 ahead of the radiator centres, so it seeds the
            // path and every radiator is reached from the point before it.
            var targets = orderedRadiators.Select(rad => new GenericRoutingTarget(SyveRia.Enums.RoutingTargetType.Connection, new ProxyPoint(rad.CenterPosition.ToInt2()))).ToList();
            var rtStart = new GenericRoutingTarget(SyveRia.Enums.RoutingTargetType.Start, data.StartPoint, data.StartDirection);
            targets.Insert(0, rtStart);

            var options = _routeOptionsProviderService.MainRouteOptions(data, -1);

            PathDetailNode pathNode = null;
            targets.ForEach(rt =>
            {
                if (pathNode == null)
                {
                    // The first target only sets the start location with zero cost, and no routing
                    // is done for it.
                    pathNode = new PathDetailNode(new List<Int2> { rt.LocationPoint.Int2 }, 0);
                    return;
                }

                // Each leg runs from the last point reached to the next target while avoiding the
                // path laid so far. The earlier points are lifted to 3D at the start point's Z, or
                // at 0 when it is missing.
                var nRes = _routeToNeighborFinderService.RouteToNeighborAvoidingExistingRoute(
                    pathNode.Path.Select(p => new Point3<double>(p.X, p.Y, data?.StartPoint?.Point.Z ?? 0)).ToList(),
                    data.Space,
                    rt,
                    null,
                    new Point2D(pathNode.Path.Last().X, pathNode.Path.Last().Y),
                    options);

                var pastPath = pathNode.Path.ToList();
                pastPath.Add(nRes.NeighborPoint);
                // Costs add up leg by leg. The new node links to the previous one and carries this
                // leg's detailed path parts as Int2 points.
                pathNode = new PathDetailNode(
                    pastPath,
                    pathNode,
                    nRes.PathParts.ToPoint3List().ToInt2List(),
                    pathNode.PathCost + nRes.PathCost);
            });

            //Make last route from last point back to first point to make a closed route
            if (data.SameDirectionSystems)
            {
                // Only the cost of the closing leg back to the start is kept; the path itself does
                // not get this extra leg. The first ordered neighbour is used, and a crossing
                // penalty applies through CreateNextNode.
                var lastToFirstPointRes = _neighborPointPointService.GetOrderedNeighbors(pathNode.Path, pathNode.DetailedPath, new HashSet<SyveRia.Interfaces.IRoutingTarget> { rtStart }, null, data.Space, null, options, data.RoomTypeOrderWeights);
                var nextNode = CreateNextNode(pathNode, lastToFirstPointRes.OrderedResults.First(), data);
                pathNode.PathCost = nextNode.PathCost;
            }

            var result = RadiatorOrderingResult.NoResult();
            if (pathNode == null)
                return result;

            result.Cost = pathNode.PathCost;
            result.Path = pathNode.Path.Select(pt =>
            {
                // Path points are matched back to radiators through their centre as a ProxyPoint.
                // Any point that matches no radiator is mapped to the start target.
                var rad = orderedRadiators.FirstOrDefault(r => new ProxyPoint(r.CenterPosition).Equals(pt));
                return rad == null
                    ? (SyveRia.Interfaces.IRoutingTarget)(rtStart ?? throw new InvalidOperationException("Path2D point not radiator nor start point"))
                    : new RadiatorRoutingTarget(rad, Enums.RadiatorPrimaryPoint.SupplyConnection, true);
            }).ToList();
            result.DetailedPath = pathNode.DetailedPath;
            result.DetailedPathSegments = pathNode.DetailedPathSegments;
            return result;
        }

        private List<Point2D> GetSortedPolygonVerticesByRouteRefPoint(Polygon2D polygon, Point2D startPt)
        {
            // Each edge's closest point to startPt is found, and the edge with the nearest one
            // wins. That closest point becomes the first entry of the list.
            var closestEdge = polygon.Edges
                .Select((edge, index) => (index, closestPt: edge.ClosestPointTo(startPt)))
                .OrderBy(tuple => tuple.closestPt.DistanceTo(startPt))
                .First();

            var sortedPolyVertices = new List<Point2D> { closestEdge.closestPt };

            // Vertices with an index up to and including the closest edge's index go last. For
            // example, with 5 vertices and closest edge index 2, the list becomes [closest point,
            // v3, v4, v0, v1, v2].
            var groupedVertices = polygon.Vertices
                .Select((vrtx, index) => (vrtx, index))
                .GroupBy(tuple => tuple.index <= closestEdge.index);

            sortedPolyVertices.AddRange(groupedVertices.Where(g => !g.Key).SelectMany(g => g.Select(tuple => tuple.vrtx)));
            sortedPolyVertices.AddRange(groupedVertices.Where(g => g.Key).SelectMany(g => g.Select(tuple => tuple.vrtx)));
            return sortedPolyVertices;
        }

        private Dictionary<Guid, Point2D> GetSurroundingPolygonIntersections(List<Radiator> radiators, Polygon2D polygon)
        {
            var nearestToRadiatorDict = new Dictionary<Guid, Point2D>();
            radiators.ForEach(r =>
            {
                // Two axis-aligned lines are drawn through the radiator centre, one along X and
                // one along Y. Both are infinite, so hull edges on all four sides can be hit.
                var deviatedPointX = r.CenterPosition.Move(new Vector3D(1, 0, 0)).ToPoint2D();
                var deviatedPointY = r.CenterPosition.Move(new Vector3D(0, 1, 0)).ToPoint2D();
                var lineX = new Line2D(r.CenterPosition.ToPoint2D(), deviatedPointX);
                var lineY = new Line2D(r.CenterPosition.ToPoint2D(), deviatedPointY);

                var intersectionPoint = polygon.Edges
                    .SelectMany(edge =>
                    {
                        //in a cone with apex of rad and angle of 90 degrees, test which point is inside polygon (if the point is inside, there's only one)
                        var radIntPt = new List<Point2D>(2);
                        var edgeLine = edge.ToLine2D();
                        // The edge is intersected as an infinite line, so a hit only counts when
                        // it lies within 0.001 of the actual segment. A null result means the line
                        // is parallel to that edge.
                        var intPt = lineX.IntersectWith(edgeLine);
                        if (intPt != null && edge.DistanceTo(intPt.Value) < 0.001)
                            radIntPt.Add(intPt.Value);

                        intPt = lineY.IntersectWith(edgeLine);
                        if (intPt != null && edge.DistanceTo(intPt.Value) < 0.001)
                            radIntPt.Add(intPt.Value);

                        return radIntPt;
                    })
                    .OrderBy(intPt => r.CenterPosition.ToPoint2D().DistanceTo(intPt)).FirstOrDefault();
                
                nearestToRadiatorDict.Add(r.Id, intersectionPoint);
            });

            return nearestToRadiatorDict;
        }

        private PathDetailNode CreateNextNode(PathDetailNode previous, NeighborPointResult nRes, RadiatorOrderingData data)
        {
            // The penalty factor multiplies the whole running total, not only this step. For
            // example, a previous cost of 100 plus a step of 20 with factor 1.5 gives 180.
            var nCost = previous.PathCost + nRes.PathCost;
            var nPath = previous.Path.ToList();
            nPath.Add(nRes.NeighborPoint);
            if (nRes.CrossesExistingPath)
                nCost *= data.CrossingPenaltyFactor;

            return new PathDetailNode(nPath, previous, nRes.PathParts.ToPoint3List().ToInt2List(), nCost);
        }
    }
}

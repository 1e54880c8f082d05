/*
 * Builds branch pipe routes that connect radiators to a supply main route and a return main route.
 * FindBranchRoutes builds one routing space for all radiators. In it, the corners of each
 * radiator's bounding box and the points of the primary main route are obstacles. For each
 * radiator it routes from the supply connection to the nearest point on the primary main and
 * derives the second pipe as an offset copy of that path. AlignBranchEndWithMainRoute then edits
 * each part list in place so its final part meets its own main route, using ReplaceLastPart or
 * RemoveLastPart where needed. Radiators whose pair of paths is incomplete are dropped from the
 * result.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Extensions.MathNet;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using SyveRia.Services;
using MoreLinq;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Services.Internal
{
    /// <summary>
    /// Holds only injected services and keeps no per-call state, so every result is built from the
    /// arguments of the call.
    /// </summary>
    public class BranchRadiatorRouteFinderService : IBranchRadiatorRouteFinderService
    {
        private readonly IMcAutoRouter _autoRouter;
        private readonly IGridBuilder _gridBuilder;
        private readonly IRouteOptionsProviderService _routeOptionsProviderService;
        private readonly IRadiatorConnectionsSpaceMaker _spaceMaker;
        private readonly IRoomFinderFactory _roomFinderFactory;
        private readonly IAdjacentPipeworkPartProviderService _adjacentPipeworkPartProviderService;
        private readonly IPipeworkRouteSimplifier _pipeworkRouteSimplifier;
        private readonly ILineGeometryService _lineGeometryService;

        public BranchRadiatorRouteFinderService(IMcAutoRouter autoRouter, IGridBuilder gridBuilder, IRouteOptionsProviderService routeOptionsProviderService, IRadiatorConnectionsSpaceMaker spaceMaker, IRoomFinderFactory roomFinderFactory, IPipeworkRouteSimplifier pipeworkRouteSimplifier, IAdjacentPipeworkPartProviderService adjacentPipeworkPartProviderService, ILineGeometryService lineGeometryService)
        {
            _autoRouter = autoRouter;
            _gridBuilder = gridBuilder;
            _routeOptionsProviderService = routeOptionsProviderService;
            _spaceMaker = spaceMaker;
            _roomFinderFactory = roomFinderFactory;
            _pipeworkRouteSimplifier = pipeworkRouteSimplifier;
            _adjacentPipeworkPartProviderService = adjacentPipeworkPartProviderService;
            _lineGeometryService = lineGeometryService;
        }

        #region Pull to branch line functions
        /// <summary>
        /// Only radiators whose supply connection lies in a room constrained to indoor-unit routing
        /// are processed. Each result's SupplyRoute is the branch aligned to supplyMainRoute and
        /// ReturnRoute the one aligned to returnMainRoute, whether or not the systems are inverted.
        /// </summary>
        public List<SingleRadiatorConnectionRouteResult> FindBranchRoutes(AutoRouterSpace space, RadiatorConnectionOptions rcOptions, List<Radiator> radiators, List<Point3<double>> supplyMainRoute, List<Point3<double>> returnMainRoute, int gridLength)
        {
            var roomFinder = _roomFinderFactory.Create(space.Rooms);
            // With InvertSystems the return main becomes primary, so the routed path ends on the
            // return main and the offset copy ends on the supply main.
            bool invertedOrder = rcOptions.InvertSystems;
            // Select first point of the main routes
            List<Point3<double>> primaryMainRoute = invertedOrder ? returnMainRoute : supplyMainRoute;
            List<Point3<double>> secondaryMainRoute = invertedOrder ? supplyMainRoute : returnMainRoute;

            // Gather all the 2D points
            var obstaclePoints_2d = radiators
              .SelectMany(rad =>
              {
                  // Only the two bounding-box corners, flattened to 2D, are added as obstacle
                  // points for each radiator.
                  var bb = rad.GetBoundingBox();
                  return new List<Point2D>()
                  {
                    bb.Item1.ToPoint2D(),
                    bb.Item2.ToPoint2D()
                  };
              }).ToList();
            // Only the primary main route's points are added, because the routed branches end on
            // the primary main.
            obstaclePoints_2d.AddRange(primaryMainRoute.Select(p3 => p3.ToPoint3D().ToPoint2D()));
            // Create a routing space
            AutoRouterSpace routingSpace = _spaceMaker.CreateMainRoutingSpace(space, gridLength, obstaclePoints_2d);

            // The options are shared by every radiator; CreateBranchRoutingResult deep-clones them
            // before each routing.
            McRoutingOptions options = _routeOptionsProviderService.MainRouteOptions(rcOptions, routingSpace, radiators, -1);
            options.RouteType = RouteType.OutdoorUnits;

            return radiators
                .Where(radiator => roomFinder.FindRoomInPt(radiator.SupplyConnection.Position.ToPoint2D()).RouteTypeConstrain == RouteType.IndoorUnits)
                .Select(radiator =>
                {

                    //Find shortest routes from radiator supply connections to main routes
                    var supplyRouteResult = CreateBranchRoutingResult(primaryMainRoute, options, radiator.SupplyConnection, routingSpace);

                    var supplyBranchRouteParts = supplyRouteResult.PathParts;
                    List<IPipeworkPart> returnBranchRouteParts = null;

                    // Create the branches
                    if (supplyBranchRouteParts != null && supplyBranchRouteParts.Any())
                    {
                        // The routed path ends at or near the primary main, so it is aligned
                        // before it is copied; the offset copy then starts from an already aligned
                        // end.
                        AlignBranchEndWithMainRoute(supplyBranchRouteParts, primaryMainRoute);

                        // Create the offsetted parts
                        // For a 1:1 base system the opposite pipe is offsetted by (distance_between_pipes) units
                        returnBranchRouteParts = _adjacentPipeworkPartProviderService.GetAdjacentParts(supplyBranchRouteParts.ToList(), false, rcOptions.DistanceBetweenSupplyAndReturnPipesMm);
                        // The offset copy lies DistanceBetweenSupplyAndReturnPipesMm to one side,
                        // so its end generally misses the secondary main and is aligned on its
                        // own.
                        AlignBranchEndWithMainRoute(returnBranchRouteParts, secondaryMainRoute);
                    }
                    // Swaps the branches back so that Primary always holds the parts aligned to
                    // the supply main, whichever main was routed to.
                    return new {
                        RadiatorId = radiator.Id,
                        Primary= invertedOrder?returnBranchRouteParts:supplyBranchRouteParts,
                        Secondary = invertedOrder?supplyBranchRouteParts:returnBranchRouteParts
                    };
                })
                .Where(tuple=>tuple.Primary != null && tuple.Primary.Any() && tuple.Secondary != null && tuple.Secondary.Any())
                .Select(tuple =>
                {
                    // Reached only when both branches have at least one part.
                    return new SingleRadiatorConnectionRouteResult()
                    {
                        SupplyRoute = tuple.Primary.ToPoint3DList(),
                        ReturnRoute = tuple.Secondary.ToPoint3DList(),
                        RadiatorReference = tuple.RadiatorId.ToString()
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Routes from the terminal connection to the closest point on the given main route and
        /// returns the simplified path. The main route needs at least two points, since its
        /// segments come from Pairwise and First is taken on the result.
        /// </summary>
        private ShortestRouteResult CreateBranchRoutingResult(List<Point3<double>> mainRoute, McRoutingOptions options, TerminalConnection tc, AutoRouterSpace routingSpace)
        {
            // Works on a copy so each branch gets its own options object for the grid provider and
            // the router.
            McRoutingOptions branchPipeOptionsWithStart = options.DeepClone();
            // Facilitate the routing: project the ending point to the main route as a a starting point
            // First create 3D points from main route: those have X,Y,Z while the radiator points only
            double h = mainRoute.First().Z;
            // The radiator connection keeps its X and Y but takes the height of the main route's
            // first point, so the whole search happens at the main's level.
            Point3D radPt = tc.Position.ToPoint2D().ToPoint3D(h);
            // Takes the nearest of the per-segment closest points; this becomes the single point
            // target of the route.
            var closestPointOnMain = mainRoute.Pairwise((pt1, pt2) => new LineSegment3D(pt1.ToPoint3D(), pt2.ToPoint3D())).Select(mSeg => mSeg.ClosestPointTo(radPt)).OrderBy(np => radPt.DistanceTo(np)).First();

            // Create routing space
            var mainLines = mainRoute.Pairwise((pt1, pt2) => new LineSegment3D(pt1.ToPoint3D(), pt2.ToPoint3D())).ToList();
            // Marks points on both sides of every main segment at one grid length. Example: a 1000
            // long segment with grid length 300 gives floor(3.33) = 3, so the loop visits 4
            // stations at 0, 300, 600 and 900 and adds 8 points.
            var mainLineObstaclePoints = mainLines.SelectMany(seg =>
            {
                int gridPoints = Convert.ToInt32(Math.Floor(seg.Length / routingSpace.GridLength));
                var obstaclePointsPerLine = new List<ProxyPoint>();
                var currentPoint = seg.StartPoint;
                var directionUnitVector = seg.Direction;
                var upVector = UnitVector3D.ZAxis;
                var moveVector = seg.Direction.ToVector3D().ScaleBy(routingSpace.GridLength);

                // The bound is inclusive, so the segment's start point always gets a pair even
                // when the segment is shorter than one grid length.
                for (int i = 0; i <= gridPoints; i++)
                {
                    var point = _lineGeometryService.GetPointBesidesOf(currentPoint, directionUnitVector, upVector, true, routingSpace.GridLength);
                    obstaclePointsPerLine.Add(new ProxyPoint(point));
                    point = _lineGeometryService.GetPointBesidesOf(currentPoint, directionUnitVector, upVector, false, routingSpace.GridLength);
                    obstaclePointsPerLine.Add(new ProxyPoint(point));
                    currentPoint = currentPoint.Move(moveVector);
                }
                return obstaclePointsPerLine;
            }).ToList();

            // One grid step beyond the end of the last main segment, a point and its two side
            // points are added as well, closing off the far end of the main line.
            var lastSeg = mainLines.Last();
            var lastLocalPi = lastSeg.EndPoint;
            var lastLocalDirection = lastSeg.Direction;
            lastLocalPi = lastLocalPi.Move(lastLocalDirection.ToVector3D().ScaleBy(routingSpace.GridLength));
            mainLineObstaclePoints.Add(new ProxyPoint(lastLocalPi));

            Point3D firstSidePoint = _lineGeometryService.GetPointBesidesOf(lastLocalPi, lastLocalDirection, UnitVector3D.ZAxis, true, routingSpace.GridLength);
            mainLineObstaclePoints.Add(new ProxyPoint(firstSidePoint));
            firstSidePoint = _lineGeometryService.GetPointBesidesOf(lastLocalPi, lastLocalDirection, UnitVector3D.ZAxis, false, routingSpace.GridLength);
            mainLineObstaclePoints.Add(new ProxyPoint(firstSidePoint));

            // The point target has no approach direction; the side points go with it as the
            // target's obstacle points, after Distinct.
            var radiatorEntryRoutingTarget = new GenericRoutingTarget(RoutingTargetType.Point, new ProxyPoint(closestPointOnMain), default(Vector3D?), mainLineObstaclePoints.Distinct());
            var routingGridProvider = SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(routingSpace, radPt.ToPoint3(), radiatorEntryRoutingTarget, branchPipeOptionsWithStart, _gridBuilder);

            var result = _autoRouter.GetShortestPath(routingGridProvider, routingSpace.Rooms, branchPipeOptionsWithStart);
            // The raw path is simplified before returning; callers rely on PathParts being a list
            // they can edit in place.
            result.PathParts = _pipeworkRouteSimplifier.SimplifyRoute(result.PathParts.ToList());
            return result;
        }

        /// <summary>
        /// Moves or rebuilds the final parts of the branch so it ends exactly on the main route. It
        /// expects a non-empty part list, and the main route needs at least two points.
        /// </summary>
        private void AlignBranchEndWithMainRoute(IList<IPipeworkPart> branchRouteParts, List<Point3<double>> mainRoute)
        {
            IPipeworkPart lastBranchPart = branchRouteParts.Last();
            UnitVector3D lastPartDirection = lastBranchPart.Direction;
            var mainLines = mainRoute.Pairwise((pt1, pt2) => new LineSegment3D(pt1.ToPoint3D(), pt2.ToPoint3D())).ToList();
            // This is the last segment of the main route, not the one nearest the branch; the
            // replacement case below compares only against it.
            LineSegment3D nearestLineSeg = mainLines.Last();
            Point3D closestPoint = mainLines.Select(ls => ls.ClosestPointTo(lastBranchPart.EndPoint.ToPoint3D())).OrderBy(lsPt => lastBranchPart.EndPoint.ToPoint3D().DistanceTo(lsPt)).First();

            // True when the closest point lies within 1 unit of the end of the main route's last
            // segment.
            bool closestSounds_to_segment_end = nearestLineSeg.EndPoint.DistanceTo(closestPoint) < 1;

            // Computed before the end point is moved, so the parallel test further down uses the
            // original offset from the branch end.
            Vector3D bpA1VectorTo = lastBranchPart.EndPoint.ToPoint3D().VectorTo(closestPoint);
            // If the route last part end is rather close to the

            if (bpA1VectorTo.Length < 1E-3)
            {
                // When the branch already ends on the main and its last part also starts on a main
                // line, that part runs along the main, so it is removed together with any bend
                // before it.
                if (mainLines.Select(seg => seg.DistanceTo(lastBranchPart.StartPoint.ToPoint3D())).Min() < 1E-3)
                {
                    RemoveLastPart(branchRouteParts);
                }
                return; // Already connected
            }
            // The last part runs parallel to the last main segment near its end, so the final run
            // is rebuilt on the main line itself. It goes from the projection of the last part's
            // start onto the infinite main line to the closest point.
            if (branchRouteParts.Count > 2 && closestSounds_to_segment_end && lastPartDirection.IsParallelTo(nearestLineSeg.Direction))
            {
                var fullLine = nearestLineSeg.ToLine3D();
                var freshNewPipeSegment = new PipeSegment(fullLine.ClosestPointTo(lastBranchPart.StartPoint.ToPoint3D(), false).ToPoint3(), closestPoint.ToPoint3());
                ReplaceLastPart(branchRouteParts, freshNewPipeSegment);
                return;
            }

            // Create 3D main line Plane
            Plane vPlane_XY = new Plane(closestPoint, lastPartDirection);
            // The plane passes through the closest point and is perpendicular to the last part, so
            // the ray meets it exactly once.
            var ray = new Ray3D(lastBranchPart.EndPoint.ToPoint3D(), lastPartDirection);

            // Moves the branch end to the plane along its own direction. Example: a part running
            // along +X that ends at (0,0), with closest point (500,200), now ends at (500,0).
            lastBranchPart.EndPoint = vPlane_XY.IntersectionWith(ray).ToPoint3();

            // As adjustment results to a change of direction, replace the last pipe with pipebend
            // If there are not direction change/adjustment, do nothing
            if (!bpA1VectorTo.IsParallelTo(lastPartDirection))
            {
                var vectorTowardsMainline = lastBranchPart.EndPoint.ToPoint3D().VectorTo(closestPoint);

                // The remaining offset is perpendicular to the last part, so a bend and a short
                // segment are appended; in the example they run from (500,0) to (500,200).
                var radPipeBend = new PipeBend(lastBranchPart.EndPoint, lastPartDirection, closestPoint.ToPoint3(), vectorTowardsMainline.Normalize());
                branchRouteParts.Add(radPipeBend);

                // Create a new radiator segment
                var newRadiatorSegment = new PipeSegment(lastBranchPart.EndPoint, closestPoint.ToPoint3());
                branchRouteParts.Add(newRadiatorSegment);
            }
        }

        /// <summary>
        /// Removes trailing parts until the new segment can be joined, then either extends a
        /// parallel part or adds a bend and the new segment. Callers must pass more than two parts.
        /// </summary>
        private void ReplaceLastPart(IList<IPipeworkPart> branchRouteParts, IPipeworkPart newLastSeg)
        {
            if (branchRouteParts != null && branchRouteParts.Count <= 2)
            {
                throw new ArgumentException("Given branch route must have more than two parts (seg - bend - seg)");
            }

            // r always tracks the index of the current last part, so each RemoveAt(r--) removes
            // the tail.
            int r = branchRouteParts.Count - 1;

            // Remove the pipe segment
            branchRouteParts.RemoveAt(r--);
            var joined = false;
            while (r >= 0 && !joined)
            {
                // A trailing bend is dropped first, so lastPart is the straight part before it.
                if (branchRouteParts.Last().Type == PipeworkPartType.Bend)
                {
                    branchRouteParts.RemoveAt(r--);
                }
                var lastPart = branchRouteParts.Last();
                if (lastPart != null)
                {
                    // A part whose start lies within 0.1 of the new segment's start is covered by
                    // the new segment, so it is removed and the loop moves one part further back.
                    // A null start point gives a false comparison and skips this case.
                    if (lastPart.StartPoint?.ToPoint3D().DistanceTo(newLastSeg.StartPoint.ToPoint3D()) < 0.1)
                    {
                        branchRouteParts.RemoveAt(r--);
                        // Need to continue removing
                        continue;
                    }
                }

                if (lastPart != null)
                {
                    // A parallel part is extended to the new end, so no bend is needed and the new
                    // segment is not added.
                    if (lastPart.Direction.IsParallelTo(newLastSeg.Direction))
                    {
                        // Just update the end
                        lastPart.EndPoint = newLastSeg.EndPoint;
                        joined = true;
                        // No need to replace
                        continue;
                    }
                }

                // Not parallel
                lastPart.EndPoint = newLastSeg.StartPoint;
                // The bend's start and end points are the same point, so it only records the turn
                // from the old direction to the new one.
                var bend = new PipeBend(newLastSeg.StartPoint, lastPart.Direction, newLastSeg.StartPoint, newLastSeg.Direction);
                branchRouteParts.Add(bend);
                branchRouteParts.Add(newLastSeg);
                joined = true;


            }
            // Reached only when the loop ran out of parts without joining.
            if (!joined)
            {
                // Fallback: just add the end
                branchRouteParts.Add(newLastSeg);
            }
        }

        /// <summary>
        /// Expects at least one part; the bend before the removed part is also removed, so the
        /// branch ends in a straight part.
        /// </summary>
        private void RemoveLastPart(IList<IPipeworkPart> branchRouteParts)
        {
            int r = branchRouteParts.Count - 1;
            // Remove the last pipe segment
            branchRouteParts.RemoveAt(r--);

            // Remove also the bend, if there is one
            if (branchRouteParts.Count > 0 && branchRouteParts.Last().Type == PipeworkPartType.Bend)
            {
                branchRouteParts.RemoveAt(r);
            }
        }

        #endregion

    }
}

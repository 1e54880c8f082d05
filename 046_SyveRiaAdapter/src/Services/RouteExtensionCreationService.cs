/*
 * Lengthens each routing solution's supply and return routes by one straight segment along an out
 * direction taken from room geometry. For every solution, the midpoint between the main supply
 * start and the main return end is matched to the nearest room wall that does not face along the
 * supply–return axis. Supply routes get a segment prepended at their start and return routes get
 * one appended at their end, each offset by SegmentSpacing times that direction, unless the route
 * already runs that way. Routes of Undefined type are treated as both. Routes are changed in
 * place, and TryAddRouteExtensions wraps the work so that failures are logged instead of thrown.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using SyveRia.Adapter.Interfaces;
using SyveRia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Extensions;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Services;
using UnderfloorHeating.Preview.Models;
using RouteUtils = UnderfloorHeating.Common.Route.RouteUtils;

namespace SyveRia.Adapter.Services
{
    public class RouteExtensionCreationService : IRouteExtensionCreationService
    {
        public RouteExtensionCreationService(ILogger logger)
        {
            Logger = logger;
        }

        public ILogger Logger { get; }

        public bool TryAddRouteExtensions(MADResult result, MADParameter parameter)
        {
            try
            {
                // Routes are edited in place, so a failure in a later solution leaves earlier
                // solutions already extended even though false is returned.
                AddRouteExtensions(result, parameter);
                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as lines.First() throwing when the rooms yield no wall
                // lines, is logged at Error level with this code and turned into false.
                Logger?.LogException(ErrorLevel.Error, "E_ADAPT_ROUTE_EXTENSIONS_FAIELD", "Failed to extend the pipes.", e);
                return false;
            }
        }

        public void AddRouteExtensions(MADResult result, MADParameter parameter)
        {
            if (result?.Solutions == null || parameter?.Space?.Rooms == null) { return; }
            var segmentSpacing = parameter.Options.RouteOptions.SegmentSpacing;
            foreach (var solution in result.Solutions)
            {
                var outDirectionV2 = GetOutDirection(parameter, solution);
                var directionZ = outDirectionV2.To3D();
                var invertedDirectionZ = directionZ.Multiply(-1);
                // segmentOut is the out direction scaled by SegmentSpacing, the offset from a
                // route end to the new segment's far point.
                var segmentOut = directionZ.Multiply(segmentSpacing);
                // Per-component tolerance when comparing a segment direction with the out
                // direction.
                var EPS = 0.05;
                //Add route extensions for every supply route
                foreach (var route in solution.Routes.Where(route => route.ConnectionType.IsSupply() || route.ConnectionType == ConnectionType.Undefined)) //add custom extension in supply
                {
                    var first = route.Segments.First();
                    // add only if the direction is not equal with the out direction
                    var direction = first.Direction;
                    // A supply route is extended only when its first segment differs from the out
                    // direction by more than EPS in at least one component.
                    if (!direction.X.IsAlmostEqual(directionZ.X, EPS) || !direction.Y.IsAlmostEqual(directionZ.Y, EPS) || !direction.Z.IsAlmostEqual(directionZ.Z, EPS))
                    {
                        var callPoint = new RoutePoint(first.Start.Position, invertedDirectionZ);
                        var startPoint = new RoutePoint(callPoint.Position.Add(segmentOut), invertedDirectionZ);
                        // Runs from the outer point back to the old start, so it points along the
                        // inverted out direction into the existing route.
                        var extensionSegment = new RouteSegment(startPoint, callPoint);
                        route.InsertSegment(0, extensionSegment);
                    }
                }

                //Add route extensions for every return route
                foreach (var route in solution.Routes.Where(route => route.ConnectionType.IsReturn() || route.ConnectionType == ConnectionType.Undefined)) //add custom extension in return
                {
                    var last = route.Segments.Last();
                    // The last segment is reversed before comparing, so the route is skipped when
                    // its final segment runs against the out direction.
                    var prevDirection = last.Direction.Multiply(-1);
                    // add only if the direction is not equal with the out direction
                    if (prevDirection.X.IsAlmostEqual(directionZ.X, EPS) && prevDirection.Y.IsAlmostEqual(directionZ.Y, EPS) && prevDirection.Z.IsAlmostEqual(directionZ.Z, EPS))
                    {
                        continue;
                    }
                    var callPoint = new RoutePoint(last.End.Position, directionZ);
                    var startPoint = new RoutePoint(callPoint.Position.Add(segmentOut), directionZ);
                    // Runs from the old end outward along the out direction and is appended after
                    // the last segment.
                    var extensionSegment = new RouteSegment(callPoint, startPoint);
                    route.AddSegment(extensionSegment);
                }
            }
        }

        private Vector2 GetOutDirection(MADParameter parameter, RoutingSolution solution)
        {
            // Falls back to the first Undefined route when no supply route exists, which matches
            // the Undefined handling in AddRouteExtensions; the return lookup below does the same.
            var mainSupply = solution.Routes.FirstOrDefault(r => r.ConnectionType.IsSupply()) ?? solution.Routes.FirstOrDefault(r => r.ConnectionType == ConnectionType.Undefined);
            var supplyFirstPoint = mainSupply?.Segments.FirstOrDefault()?.Start.Position;
            var mainReturn = solution.Routes.FirstOrDefault(r => r.ConnectionType.IsReturn()) ?? solution.Routes.FirstOrDefault(r => r.ConnectionType == ConnectionType.Undefined);
            var returnLastPoint = mainReturn?.Segments.LastOrDefault()?.End.Position;

            // Example: supply start (0,0) and return end (2,0) give midpoint (1,0), and the
            // excluded directions are (1,0) and (-1,0).
            var routeMiddle = supplyFirstPoint.Add((returnLastPoint.Subtract(supplyFirstPoint)).Divide(2));

            var supplyToReturnDir = returnLastPoint.Subtract(supplyFirstPoint).UnitVector().To2D();
            var returnToSupplyDir = supplyFirstPoint.Subtract(returnLastPoint).UnitVector().To2D();
            var invalidDirs = new List<IVector2>() { supplyToReturnDir, returnToSupplyDir };
            return GetOutDirection(parameter, routeMiddle.To2D(), invalidDirs);
        }

        private Vector2 GetOutDirection(MADParameter parameter, Vector2 point, List<IVector2> InvalidDirs)
        {
            var lines = new List<LineSegment2>();
            foreach (var room in parameter.Space.Rooms)
            {
                lines.AddRange(room.Geometry.GetLines2());
            }
            // This is the fallback when every wall is filtered out: the first line's direction
            // rotated a quarter turn clockwise, (d.Y, -d.X).
            var closestLine2 = lines.First();
            var d = closestLine2.Direction;
            var outDirection = new Vector2(d.Y, -d.X);

            Vector2? closestPoint = null;
            double closestDistance = double.PositiveInfinity;
            foreach (var line in lines)
            {
                var dirCandidate = line.Direction;
                dirCandidate = new Vector2(dirCandidate.Y, -dirCandidate.X);
                // Walls whose rotated direction matches either supply–return direction within 0.01
                // are skipped; in the example, walls running along (0,1) or (0,-1) are ignored.
                if (InvalidDirs.Exists(inv => inv.X.IsAlmostEqual(dirCandidate.X, 0.01) && inv.Y.IsAlmostEqual(dirCandidate.Y, 0.01)))
                    continue;
                var currentDistance = line.GetDistance(point, out var candidate);
                // The strict comparison keeps the earlier line on a tie, and outDirection tracks
                // the closest wall's rotated direction.
                if (currentDistance < closestDistance)
                {
                    closestPoint = candidate;
                    closestDistance = currentDistance;
                    closestLine2 = line;
                    d = closestLine2.Direction;
                    outDirection = new Vector2(d.Y, -d.X);
                }
            }

            if (closestPoint != null && closestDistance > 0.001)
            {
                // Away from the wall, the direction points from the midpoint to its closest wall
                // point; in the example, a wall along y=-1 gives the point (1,-1) and direction
                // (0,-1). Within 0.001 of the wall, the rotated wall direction is kept instead.
                outDirection = (closestPoint.Value - point).UnitVector();
            }

            return outDirection;
        }
    }
}

/*
 * Scores a routing solution against the space it was routed in by turning its routes into one
 * RouteInfo of length, bend, zig-zag, crossing, wall and obstacle measures. ExtractInfo visits
 * each route's segments in order and projects each one to a 2D line. It passes that line to
 * CheckWallsAndDetails once for walls and once for other obstacles, to CrossesWithOthers for
 * crossings, and to IsPartOfPrevious to split the routes into straight runs. The straight runs
 * feed the bend counts and, through GetZigZagCount, the zig-zag measures. Lengths are summed in
 * millimetres, turned into ratios, and only then converted to metres, with areas divided by
 * 1,000,000.
 */
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MathNet;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Extensions.MAD;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Models;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using MathNet.Spatial.Euclidean;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Services;

/// <summary>
/// Has no instance fields, only constants, so every counter lives inside a single ExtractInfo call.
/// </summary>
public class RouteInformationService :IRouteInformationService
{
    /// <summary>
    /// parameter and parameter.Space must be non-null, because Space.Rooms and Space.Obstacles are
    /// read directly even though the options are read with null-conditionals. Returns lengths in
    /// metres, room area in square metres, counts, and ratios taken against total route length.
    /// </summary>
    public RouteInfo ExtractInfo(IRoutingSolution solution, MADParameter parameter)
    {
        // SegmentSpacing is used only when it is positive. Null, zero or negative values fall back
        // to 50 mm.
        double distanceBetweenPipes = parameter?.Options?.RouteOptions?.SegmentSpacing > 0
            ? (double)parameter.Options.RouteOptions.SegmentSpacing
            : DefaultDistanceBetweenPipes;

        // WallClearance is used only when it is set and positive. Otherwise the 100 mm default
        // applies.
        double nearDistanceToWall = parameter?.Options?.RouteOptions?.WallClearance is not null and > 0
            ? (double)parameter.Options.RouteOptions.WallClearance
            : DefaultDistanceToWall;
        // preferWall is true when WallClearance is null or zero. A negative clearance gives false
        // but still uses the 100 mm default above.
        bool preferWall = (parameter?.Options?.RouteOptions?.WallClearance ?? 0) == 0;
        // The near-wall threshold adds half the pipe spacing plus 50.1 mm to the clearance. With
        // the defaults that is 100 + 25 + 50.1 = 175.1 mm. With a 200 mm clearance and 40 mm
        // spacing it is 200 + 20 + 50.1 = 270.1 mm.
        nearDistanceToWall = nearDistanceToWall + (distanceBetweenPipes / 2) + DefaultNearWallTolerance;

        List<Room> rooms = parameter.Space.Rooms.ToList();
        List<Obstacle> walls = GetWalls(parameter);
        List<Obstacle> otherObstacles = GetObstacles(parameter);

        // Drops segments whose ends are equal or whose XY projection has zero length, so purely
        // vertical segments never take part in crossing tests.
        List<IRouteSegment> allSegments = GetAllSegments(solution);
        // The Main key always exists, because GetAllSegmentsPerType adds an entry, possibly an
        // empty one, for every RouteType value.
        List<IRouteSegment> allSegmentsOfMainRoutes = GetAllSegmentsPerType(solution)[RouteType.Main];

        double sumOfRoomOutlineLengths = SumOfRoomOutlineLengths(rooms);
        double sumOfRoomAreas = SumOfRoomAreas(rooms);

        double totalLength = 0;
        double totalSupplyLength = 0;
        double totalReturnLength = 0;

        int bendCount = 0;
        int bendInMainRouteCount = 0;


        List<IRoute> mainRoutes = solution.Routes.Where(r => r.RouteType == RouteType.Main).ToList();
        // Connection and Branch routes both add to totalBranchLength, but only Branch routes add
        // to branchCount.
        List<IRoute> branches = solution.Routes.Where(r => r.RouteType == RouteType.Connection ||
                                                           r.RouteType == RouteType.Branch).ToList();
        int branchCount = branches.Where(b => b.RouteType == RouteType.Branch).Count();
        double totalBranchLength = 0;
        // Holds straight-run lengths across all routes. The leading 0 is the open run that the
        // first kept segment adds to. A new run starts only when a segment changes direction from
        // the one before it in the same route, so a route's first segment extends the last run of
        // the previous route.
        List<double> zigZagParts = new List<double> { 0 };
        List<double> zigZagMainParts = new List<double> { 0 };
        // Every RouteType gets a key, so the indexing by route.RouteType below never misses.
        // Unlike zigZagParts, these lists start empty and are seeded when a type is first seen.
        Dictionary<RouteType, List<double>> zigZagRouteParts = new Dictionary<RouteType, List<double>>();
        Dictionary<RouteType, int> zigZagRouteCount = new Dictionary<RouteType, int>();
        Dictionary<RouteType, double> zigZagRoutePercentage = new Dictionary<RouteType, double>();
        foreach (RouteType rType in Enum.GetValues(typeof(RouteType)))
        {
            zigZagRouteParts.Add(rType, new List<double>());
            zigZagRouteCount.Add(rType, 0);
            zigZagRoutePercentage.Add(rType, 0);
        }
        Dictionary<ObstacleType, int> wallPenetrationCounts = new Dictionary<ObstacleType, int>();
        Dictionary<ObstacleType, double> wallPenetrationPerDistance = new Dictionary<ObstacleType, double>();


        // Lists room indices in the order that segments of Branch-connection routes first start
        // inside them.
        List<int> initialRoomOrder = GetRoutedRoomOrder(solution, rooms);

        // Each flag list gets one 0 per measured segment, and the checks flip that last entry to
        // 1. crossesWithMainRoute gets entries only for segments of Main routes.
        List<int> nearWallFlags = new List<int>();
        List<int> intersectingWallFlags = new List<int>();
        List<int> crosses = new List<int>();
        List<int> crossesWithMainRoute = new List<int>();

        Dictionary<ObstacleType, double> totalInsideWallLengths = new Dictionary<ObstacleType, double>();
        Dictionary<ObstacleType, double> totalLengthsTravelledNearWall = new Dictionary<ObstacleType, double>();
        Dictionary<ObstacleType, double> totalObstacleCollisionLengths = new Dictionary<ObstacleType, double>();
        Dictionary<ObstacleType, int> totalObstacleCollisionCount = new Dictionary<ObstacleType, int>();
        // Wall types seed the wall totals and obstacle types seed the collision totals. The += in
        // the segment loop depends on CheckWallsAndDetails reporting only those types, which holds
        // because GetWalls and GetObstacles filter with the same IsWall and IsObstacle tests.
        foreach (ObstacleType ot in Enum.GetValues(typeof(ObstacleType)))
        {
            if (ot.IsWall())
            {
                totalInsideWallLengths[ot] = 0;
                totalLengthsTravelledNearWall[ot] = 0;
                wallPenetrationCounts[ot] = 0;
                wallPenetrationPerDistance[ot] = 0;
            }
            else if (ot.IsObstacle())
            {
                totalObstacleCollisionLengths[ot] = 0;
                totalObstacleCollisionCount[ot] = 0;
            }
        }

        // Segment order within a route matters, because bends and zig-zag runs compare each
        // segment with the previous kept one.
        foreach (IRoute route in solution.Routes)
        {
            IRouteSegment? previousSegment = null;

            // Gives the same result as route.RouteType == RouteType.Main, since mainRoutes is
            // exactly that filter of the same routes.
            bool isMainRoute = mainRoutes.Contains(route);

            // Length totals use the route's own Length. The zig-zag runs below use the XY length
            // of each segment instead.
            double routeLength = route.Length;
            totalLength += routeLength;
            if (route.RouteType == RouteType.Main)
            {
                // The supply and return tests are independent. A Main route matching neither adds
                // only to totalLength.
                if (route.ConnectionType.IsSupply())
                {
                    totalSupplyLength += routeLength;
                }

                if (route.ConnectionType.IsReturn())
                {
                    totalReturnLength += routeLength;
                }
            }
            totalBranchLength += branches.Contains(route) ? routeLength : 0;

            // Keeps segments with positive Length. Vertical segments still pass this filter and
            // are dropped below by the XY test.
            List<IRouteSegment> routeSegments = route.Segments.Where(s => s.Length > 0).ToList();
            foreach (IRouteSegment segment in routeSegments)
            {
                // isNewZigZag marks the first segment not skipped by the XY test, and
                // isLastSegment marks the route's final positive-length segment. CrossesWithOthers
                // uses them to ignore crossings within 10 mm of that segment's start or end.
                bool isNewZigZag = previousSegment == null;
                bool isLastSegment = segment == routeSegments.Last();

                // A segment with near-zero XY length is skipped before any flag entry is added and
                // never becomes previousSegment. The next segment therefore compares its direction
                // with the segment before the vertical one.
                if (segment.End.Position.Subtract(segment.Start.Position).To2D().Length().IsAlmostEqual(0))
                    continue;

                Line2D segmentLine = ToLine2D(segment);

                // Opens a 0 flag for this segment, and the checks below may set it to 1.
                nearWallFlags.Add(0);
                intersectingWallFlags.Add(0);
                crosses.Add(0);
                if (route.RouteType == RouteType.Main)
                {
                    crossesWithMainRoute.Add(0);
                }

                // Seeds the per-type list with an open part the first time a route of that type is
                // seen. The length step below then always has an entry to add to.
                if (zigZagRouteParts[route.RouteType].Count == 0)
                {
                    zigZagRouteParts[route.RouteType].Add(0);
                }

                (bool intersectingWall, Dictionary<ObstacleType, int> wallPenetrationCounter,
                    Dictionary<ObstacleType, double> totalInsideWallLengthsTvl,
                    bool nearWall, Dictionary<ObstacleType, double> totalLengthTravelledNearWall
                    ) = CheckWallsAndDetails(walls, segmentLine, nearDistanceToWall);

                // The wall check above has summed, per wall type, this segment's edge
                // intersections, inside length and near-wall length. These are added to the
                // running totals here.
                foreach (var count in wallPenetrationCounter)
                {
                    wallPenetrationCounts[count.Key] += count.Value;
                }

                // Set when any wall edge is crossed or any wall encloses either endpoint of the
                // segment.
                if (intersectingWall)
                {
                    intersectingWallFlags[intersectingWallFlags.Count - 1] = 1;
                }
                foreach (var insideL in totalInsideWallLengthsTvl)
                {
                    totalInsideWallLengths[insideL.Key] += insideL.Value;
                }
                if (nearWall)
                {
                    nearWallFlags[nearWallFlags.Count - 1] = 1;
                }
                foreach (var nw in totalLengthTravelledNearWall)
                {
                    totalLengthsTravelledNearWall[nw.Key] += nw.Value;
                }

                // Obstacles go through the same routine without a near distance, so its near-wall
                // values stay false and empty. Item2 holds edge-intersection counts and Item3
                // holds inside lengths per obstacle type.
                var obstacleCheckResult = CheckWallsAndDetails(otherObstacles, segmentLine);
                foreach (var obstacle in obstacleCheckResult.Item2)
                {
                    totalObstacleCollisionCount[obstacle.Key] += obstacle.Value;
                }
                foreach (var obstacleLength in obstacleCheckResult.Item3)
                {
                    totalObstacleCollisionLengths[obstacleLength.Key] += obstacleLength.Value;
                }

                // The list includes segments of the same route. Both segments of a crossing get
                // flagged, and RouteCrossingCount halves the flag sum. A segment crossing several
                // others still holds a single 1.
                if (CrossesWithOthers(segment, allSegments, isNewZigZag, isLastSegment))
                {
                    crosses[crosses.Count - 1] = 1;
                }

                // The flag is set only while a Main route is being walked, matching
                // crossesWithMainRoute having entries only for Main segments.
                if (CrossesWithOthers(segment, allSegmentsOfMainRoutes, isNewZigZag, isLastSegment) && route.RouteType == RouteType.Main)
                {
                    crossesWithMainRoute[crossesWithMainRoute.Count - 1] = 1;
                }

                // A change of XY direction closes the current run and opens a new one in the
                // global list, the per-type list and, for Main routes, the main list. Example:
                // east 2000, north 500, east 300 in one route gives runs 2000, 500 and 300, which
                // is two bends.
                if (previousSegment != null && !IsPartOfPrevious(segment, previousSegment))
                {
                    zigZagParts.Add(0);
                    zigZagRouteParts[route.RouteType].Add(0);
                    if (isMainRoute)
                    {
                        zigZagMainParts.Add(0);
                    }
                }

                // XY length in millimetres, computed at float precision through Vector2.
                var segmentLength = GetLength(segment);
                zigZagParts[zigZagParts.Count - 1] += segmentLength;
                zigZagRouteParts[route.RouteType][zigZagRouteParts[route.RouteType].Count - 1] += segmentLength;
                if (isMainRoute)
                {
                    zigZagMainParts[zigZagMainParts.Count - 1] += segmentLength;
                }

                previousSegment = segment;
            }
        }

        bendCount = zigZagParts.Count - 1; // minus the first that is 0 and not a bend
        bendInMainRouteCount = zigZagMainParts.Count - 1; // minus the first that is 0 and not a bend

        // Turns each type's zig-zag window count into a count per covered metre, capped at 1.
        // Example: 6 windows over 4.5 m gives 1, because 6 >= 4.5. Two windows over 8 m give 0.25.
        foreach (var item in zigZagRouteParts)
        {
            int zigzCount = GetZigZagCount(item.Value);

            zigZagRouteCount[item.Key] = zigzCount;

            double coveredLength = zigZagRouteParts[item.Key].Sum() / 1000; // Convert to meters
            // A type with no segments has an empty list that sums to 0, so it gets 0.
            if (coveredLength > 0)
            {
                double percentageRouteCoveredWithZigZag = zigzCount >= coveredLength ? 1 : zigzCount / coveredLength;
                zigZagRoutePercentage[item.Key] = percentageRouteCoveredWithZigZag;
            }
            else
            {
                zigZagRoutePercentage[item.Key] = 0;
            }
        }

        foreach (var pair in wallPenetrationCounts)
        {
            // pair.Value / 2 is integer division of edge intersections, since passing through a
            // wall meets two edges. It is taken per metre of total route length and clamped to [0,
            // 1]. Example: 5 intersections over 4000 mm give 2 / 4 = 0.5. With zero total length,
            // a non-zero count clamps to 1 and a zero count stays NaN.
            double wallPenetrationPerLength = pair.Value / 2 / (totalLength / 1000);
            wallPenetrationPerLength = wallPenetrationPerLength < 0 ? 0 : wallPenetrationPerLength > 1 ? 1 : wallPenetrationPerLength;

            wallPenetrationPerDistance[pair.Key] = wallPenetrationPerLength;
        }

        foreach (var key in totalObstacleCollisionCount.Keys.ToList())
        {
            // Integer halving of edge intersections, so 3 becomes 1.
            totalObstacleCollisionCount[key] = totalObstacleCollisionCount[key] / 2;
        }

        // Both sides are still in millimetres here, so the ratios have no unit. The metre
        // conversion below must stay after these calls.
        Dictionary<ObstacleType, double> totalInsideWallLengthsPercentage = ToPercentageDicionary(totalInsideWallLengths, totalLength);
        Dictionary<ObstacleType, double> totalLengthTravelledNearWallPercentage = ToPercentageDicionary(totalLengthsTravelledNearWall, totalLength);
        Dictionary<ObstacleType, double> totalObstacleCollisionLengthsPercentage = ToPercentageDicionary(totalObstacleCollisionLengths, totalLength);

        totalBranchLength = totalBranchLength / 1000;
        totalSupplyLength = totalSupplyLength / 1000;
        totalReturnLength = totalReturnLength / 1000;
        totalLength = totalLength / 1000;
        sumOfRoomOutlineLengths = sumOfRoomOutlineLengths / 1000;
        // Areas are in square millimetres, so dividing by 1,000,000 gives square metres.
        sumOfRoomAreas = sumOfRoomAreas / 1000000;

        return new RouteInfo()
        {
            Length = totalLength,
            MainSupplyLength = totalSupplyLength,
            MainReturnLength = totalReturnLength,
            SumOfRoomOutlines = sumOfRoomOutlineLengths,
            SumOfRoomAreas = sumOfRoomAreas,

            BendCount = bendCount,
            BendInMainRouteCount = bendInMainRouteCount,

            ZigZagCount = zigZagRouteCount,
            ZigZagPercentage = zigZagRoutePercentage,

            PreferWall = preferWall,
            NearToWallTravelPercentage = totalLengthTravelledNearWallPercentage,
            WallPenetrationCounts = wallPenetrationCounts,
            WallPenetrationCountPerDistance = wallPenetrationPerDistance,
            InsideWallTravelPercentage = totalInsideWallLengthsPercentage,
            InsideObstacleTravelPercentage = totalObstacleCollisionLengthsPercentage,

            RouteCrossingCount = crosses.Sum() / 2,
            RouteCrossingInMainCount = crossesWithMainRoute.Sum() / 2,

            BranchCount = branchCount,
            TotalBranchLength = totalBranchLength,

            ObstacleCollisionCounts = totalObstacleCollisionCount,
            TotalObstacleCollisionCount = totalObstacleCollisionCount.Sum(pair => pair.Value),
        };
    }

    /// <summary>
    /// Drops Z, projecting the segment onto the XY plane.
    /// </summary>
    private Line2D ToLine2D(IRouteSegment segment)
    {
        return new Line2D(
            new Point2D(segment.Start.Position.X, segment.Start.Position.Y),
            new Point2D(segment.End.Position.X, segment.End.Position.Y));
    }

    private const double DefaultDistanceToWall = 100; // mm
    private const double DefaultDistanceBetweenPipes = 50; // mm
    /// <summary>
    /// Added to the near-wall threshold in ExtractInfo. DefaultDistanceToWall separately sets the
    /// sampling step in CheckWallsAndDetails.
    /// </summary>
    private const double DefaultNearWallTolerance = 0.1 + 50; // mm
    /// <summary>
    /// How far an edge may be from the other edge cloase to get considered a branch piece
    /// </summary>
    private const double BranchCollisionTolerance = 10; // mm

    /// <summary>
    /// The split between walls and obstacles comes only from the IsWall and IsObstacle tests on
    /// each obstacle's Type.
    /// </summary>
    public List<Obstacle> GetWalls(MADParameter parameter)
        => parameter.Space.Obstacles.Where(_obs => _obs.Type.IsWall()).ToList();
    public List<Obstacle> GetObstacles(MADParameter parameter)
        => parameter.Space.Obstacles.Where(_obs => _obs.Type.IsObstacle()).ToList();

    /// <summary>
    /// Keeps route order and then segment order, with the same zero-length filters as
    /// GetAllSegmentsPerType.
    /// </summary>
    private List<IRouteSegment> GetAllSegments(IRoutingSolution solution)
    {
        List<IRouteSegment> segments = new List<IRouteSegment>();
        foreach (var route in solution.Routes)
        {
            segments = segments.Concat(route.Segments.Where(_s => !_s.End.Equals(_s.Start) && _s.End.Position.Subtract(_s.Start.Position).To2D().Length() != 0).ToList()).ToList();
        }
        return segments;
    }
    /// <summary>
    /// Every RouteType value gets a key, even when no route has that type.
    /// </summary>
    private Dictionary<RouteType, List<IRouteSegment>> GetAllSegmentsPerType(IRoutingSolution solution)
    {
        Dictionary<RouteType, List<IRouteSegment>> segments = new Dictionary<RouteType, List<IRouteSegment>> ();
        foreach (RouteType rt in Enum.GetValues(typeof(RouteType)))
        {
            var segmentsOfType = new List<IRouteSegment>();
            foreach (var route in solution.Routes)
            {
                if (route.RouteType != rt)
                    continue;
                segmentsOfType = segmentsOfType.Concat(route.Segments.Where(_s => !_s.End.Equals(_s.Start) && _s.End.Position.Subtract(_s.Start.Position).To2D().Length() != 0).ToList()).ToList();
            }
            segments.Add(rt, segmentsOfType);
        }
        return segments;
    }

    /// <summary>
    /// Sums consecutive vertex distances without joining the last vertex back to the first. A
    /// square listed with four vertices therefore gives three sides unless its first vertex is
    /// repeated at the end.
    /// </summary>
    private double SumOfRoomOutlineLengths(IEnumerable<IRoom> rooms)
    {
        double sum = 0;
        foreach (var room in rooms)
        {
            var vertices = room.Geometry.Data.Outline.Vertices.ToList();
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                var line = new Vector2D(vertices[i + 1].X - vertices[i].X, vertices[i + 1].Y - vertices[i].Y);
                sum += line.Length;
            }
        }
        return sum;
    }
    /// <summary>
    /// Adds up each room's polygon area from its outline vertices. The result is in square
    /// millimetres until ExtractInfo divides it.
    /// </summary>
    private double SumOfRoomAreas(List<Room> rooms)
    {
        double totalArea = 0;
        rooms.ForEach(room =>
        {
            var vertices = room.Geometry.Data.Outline.Vertices.ToList();
            Polygon2D polygon = GetPolygon(vertices);
            totalArea += polygon.GetAreaQuickAndDirty();
        });

        return totalArea;
    }

    /// <summary>
    /// For every positive-length segment of a Branch-connection route, adds the index of each
    /// not-yet-listed room whose outline encloses the segment's start. Each room therefore appears
    /// once, in first-visit order.
    /// </summary>
    public List<int> GetRoutedRoomOrder(IRoutingSolution solution, List<Room> rooms)
    {
        var roomOrder = new List<int>();
        foreach (var route in solution.Routes)
        {
            foreach (var segment in route.Segments.Where(s => s.Length > 0))
            {
                if (route.ConnectionType == ConnectionType.Branch)
                {
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        if (roomOrder.Contains(i))
                            continue;
                        var outline = rooms[i].Geometry.Data.Outline.Vertices.Select(_v => new Point2D(_v.X, _v.Y)).ToArray();
                        var contained = new Polygon2D(outline).EnclosesPoint(new Point2D(segment.Start.Position.X, segment.Start.Position.Y));
                        if (contained)
                        {
                            roomOrder.Add(i);
                        }
                    }
                }
            }
        }
        return roomOrder;
    }

    /// <summary>
    /// Inside means any wall edge crosses the line or a wall encloses either endpoint. Near means
    /// both endpoints lie within the distance of the same wall edge.
    /// </summary>
    private (bool, bool) CheckWalls(List<Obstacle> walls, Line2D segmentLine, double nearDistanceToWall)
    {
        bool insideWall = false;
        bool nearWall = false;

        foreach (var wall in walls)
        {
            var vertices = GetVertecies(wall);
            Polygon2D polygon = GetPolygon(vertices);
            var outline = GetLines(vertices);

            if (outline.Any(wallLine => IsLineACrossLineB(wallLine, segmentLine, false))
                || polygon.EnclosesPoint(segmentLine.StartPoint) || polygon.EnclosesPoint(segmentLine.EndPoint))
            {
                insideWall = true;
            }

            if (outline.Any(wallLine => GetClosestDistanceToLine(wallLine, segmentLine.StartPoint) < nearDistanceToWall && GetClosestDistanceToLine(wallLine, segmentLine.EndPoint) < nearDistanceToWall))
            {
                nearWall = true;
            }
        }
        return (insideWall, nearWall);
    }

    /// <summary>
    /// For each polygon it records edge intersections, the fraction of the segment inside it and,
    /// when a distance is given, how much of the segment runs near its edges. All of these are
    /// summed by obstacle type. The near lengths are rescaled at the end so their total never
    /// exceeds the segment length.
    /// </summary>
    private (bool intersectingWall, Dictionary<ObstacleType, int>, Dictionary<ObstacleType, double>, bool travelledNearWall, Dictionary<ObstacleType, double>) CheckWallsAndDetails(List<Obstacle> walls, Line2D segmentLine, double? nearWallDistance = null)
    {
        bool insideWall = false;
        bool nearWall = false;
        Dictionary<ObstacleType, int> wallPenetrationCount = new();
        Dictionary<ObstacleType, double> totalInsideWallLengths = new();
        Dictionary<ObstacleType, double> totalLengthTravelledNearWall = new();

        double segmentLength = segmentLine.Length;
        foreach (var obstacle in walls)
        {
            var type = obstacle.Type;
            var vertices = GetVertecies(obstacle);
            Polygon2D polygon = GetPolygon(vertices);

            List<Point2D> intersections = new();
            foreach (var edge in polygon.Edges)
            {
                if (IsLineACrossLineB(segmentLine, edge.ToLine2D(), false, out Point2D? intersection) && intersection != null)
                {
                    intersections.Add(intersection.Value);
                }
            }
            // An endpoint inside with no edge crossing still sets insideWall, but adds 0
            // penetrations.
            bool crosses = intersections.Any();
            bool startPointEnclosed = polygon.EnclosesPoint(segmentLine.StartPoint);
            bool endPointEnclosed = polygon.EnclosesPoint(segmentLine.EndPoint);


            // The edge lines produced here are reused for the near-wall sampling below.
            double travelledInsidePercentage = GetPercentageTravelledInside(segmentLine, polygon, out List<Line2D> outline);
            // Example: a 2000 mm segment that is half inside adds 1000 mm to that type's inside
            // length.
            double insideTravelDistance = segmentLength * travelledInsidePercentage;
            if (totalInsideWallLengths.ContainsKey(type))
            {
                totalInsideWallLengths[type] += insideTravelDistance;
            }
            else
            {
                totalInsideWallLengths[type] = insideTravelDistance;
            }

            if (crosses || startPointEnclosed || endPointEnclosed)
            {
                insideWall = true;

                if (wallPenetrationCount.ContainsKey(type))
                {
                    wallPenetrationCount[type] += intersections.Count;
                }
                else
                {
                    wallPenetrationCount[type] = intersections.Count;
                }
            }

            // Near-wall measurement is only done when a distance is passed. The obstacle check
            // calls this without it, so only penetration counts and inside lengths are used from
            // that call.
            if (nearWallDistance != null)
            {
                double travelledNear = 0;
                // Any stops at the first edge whose near length exceeds half the segment.
                // travelledNear is the largest near length among the edges checked up to and
                // including that one, not their sum.
                nearWall |= outline.Where(wallLine =>
                {
                    // If performance becomes a concern, the walls could be preprosessed so that only those walls near this segment would be iterated over
                    double length = 0;
                    // this is an approximation that may lead to small errors when the segment and wall do cross, but it is fast and doesn't need to be percice
                    double pieceLength = DefaultDistanceToWall;
                    // Splits the segment into equal pieces shorter than 100 mm. Example: 250 mm
                    // gives count 1 + 2 = 3 and pieces of about 83.3 mm.
                    int count = 1 + (int)(segmentLength / pieceLength);
                    pieceLength = segmentLength / count;
                    for (int i = 0; i < count; i++)
                    {
                        // Line2D.Direction is a unit vector, so the pieces step from the start
                        // point to the end point.
                        var hintPoint1 = segmentLine.StartPoint + i * pieceLength * segmentLine.Direction;
                        var hintPoint2 = hintPoint1 + pieceLength * segmentLine.Direction;
                        var closestPoint1Distance = GetClosestDistanceToLine(wallLine, hintPoint1);
                        var closestPoint2Distance = GetClosestDistanceToLine(wallLine, hintPoint2);

                        var hint1Near = closestPoint1Distance < nearWallDistance.Value;
                        var hint2Near = closestPoint2Distance < nearWallDistance.Value;
                        // When both piece ends are within the distance, the whole piece counts.
                        if (hint1Near && hint2Near)
                        {
                            length += pieceLength;
                            continue;
                        }
                        // With one end near, the near share is interpolated linearly between the
                        // two distances and then reduced by the inside fraction. Example:
                        // distances 150 and 250 with a threshold of 175.1 give 1 - 74.9 / 100 =
                        // 0.251 of the piece. rangeDistance cannot be zero here, because one end
                        // is near and the other is not.
                        if (hint1Near || hint2Near)
                        {
                            double far = Math.Max(closestPoint1Distance, closestPoint2Distance);
                            double near = Math.Min(closestPoint1Distance, closestPoint2Distance);

                            double rangeDistance = far - near;

                            double closenessPercentage = 1 - ((far - nearWallDistance.Value) / rangeDistance);
                            closenessPercentage = closenessPercentage - travelledInsidePercentage;
                            if (closenessPercentage < 0)
                                closenessPercentage = 0;
                            length += closenessPercentage * pieceLength;
                        }
                    }
                    // Clamped to the range from 0 to the segment length.
                    length = length < 0 ? 0 : length > segmentLength ? segmentLength : length;
                    travelledNear = Math.Max(length, travelledNear);
                    return (length / segmentLine.Length) > 0.5;
                }
                ).Any();

                if (totalLengthTravelledNearWall.ContainsKey(type))
                {
                    totalLengthTravelledNearWall[type] += travelledNear;
                }
                else
                {
                    totalLengthTravelledNearWall[type] = travelledNear;
                }
            }
        }

        // If the near lengths across types add up to more than the segment, each one is divided by
        // the ratio. Example: 1200 and 800 on a 1000 mm segment divide by 2, giving 600 and 400.
        double sumOfWalls = totalLengthTravelledNearWall.Sum(pair => pair.Value) / segmentLength;
        if (sumOfWalls > 1)
        {
            foreach (var type in totalLengthTravelledNearWall.Keys.ToList())
            {
                totalLengthTravelledNearWall[type] /= sumOfWalls;
            }
        }

        return (insideWall, wallPenetrationCount, totalInsideWallLengths, nearWall, totalLengthTravelledNearWall);
    }

    /// <summary>
    /// True when the segment crosses any other non-zero segment in the list. Passing true skips the
    /// Z-plane test, so crossings are judged on the XY projection alone. For a route's first or
    /// last piece, crossings within 10 mm of its start or end are ignored.
    /// </summary>
    private bool CrossesWithOthers(IRouteSegment segment, List<IRouteSegment> segments, bool treatAsStartPieceForBranch = false, bool treatAsEndPieceForBranch = false) =>
        segments.Where(_s => !_s.Equals(segment) && !_s.Length.IsAlmostEqual(0)).Any(_s =>
        {
            bool intersects = DoSegmentsCross(segment, _s, true, out Point2D? intersection) && intersection.HasValue;
            if (intersects && treatAsStartPieceForBranch)
            {
                Point3D segmentStart = segment.Start.Position.ToPoint3D();
                Point3D intersectionPoint = intersection.Value.ToPoint3D();
                intersects = segmentStart.DistanceTo(intersectionPoint) > BranchCollisionTolerance;
            }

            if(intersects && treatAsEndPieceForBranch)
            {
                Point3D segmentEnd = segment.End.Position.ToPoint3D();
                Point3D intersectionPoint = intersection.Value.ToPoint3D();
                intersects = segmentEnd.DistanceTo(intersectionPoint) > BranchCollisionTolerance;
            }

            return intersects;
        });
    private int CrossesWithOthersCount(IRouteSegment segment, List<IRouteSegment> segments) => CrossesWithOthersCount(segment, segments, out _);
    private int CrossesWithOthersCount(IRouteSegment segment, List<IRouteSegment> segments, out List<Vector2> intersectionPoints)
    {
        List<Point2D> intersections = new List<Point2D>();
        // Excludes the segment itself and zero-length segments before testing.
        var crosses = segments.Where(_s => !_s.Equals(segment) && !_s.Length.IsAlmostEqual(0)).Select(_s =>
        {
            bool crosses = DoSegmentsCross(segment, _s, true, out Point2D? intersection);
            if (crosses && intersection.HasValue)
            {
                intersections.Add(intersection.Value);
            }
            return crosses;
        });
        intersectionPoints = intersections.ConvertAll<Vector2>(ip => new Vector2(ip.X, ip.Y)).ToList();
        return crosses.Count();
    }

    private bool DoSegmentsCross(IRouteSegment segment1, IRouteSegment segment2, bool checkZPlainEquivalence = true)
        => DoSegmentsCross(segment1, segment2, checkZPlainEquivalence, out _);
    /// <summary>
    /// Z is checked only when checkZPlainEquivalence is false. Then both segments must be level and
    /// at the same height. Zero-length segments never cross.
    /// </summary>
    private bool DoSegmentsCross(IRouteSegment segment1, IRouteSegment segment2, bool checkZPlainEquivalence, out Point2D? intersection)
    {
        intersection = null;
        if (!checkZPlainEquivalence && !AreOnSameZPlain(segment1, segment2))
        {
            return false;
        }

        if (segment1.Length == 0 || segment2.Length == 0)
        {
            return false;
        }

        var line1 = ToLine2D(segment1);
        var line2 = ToLine2D(segment2);

        return DoSegmentsCross(line1, line2, out intersection);
    }

    /// <summary>
    /// Each segment is level within IsAlmostEqual tolerance, and both share the first segment's
    /// start height.
    /// </summary>
    private bool AreOnSameZPlain(IRouteSegment segment1, IRouteSegment segment2) =>
        segment1.Start.Position.Z.IsAlmostEqual(segment1.End.Position.Z)
        && segment2.Start.Position.Z.IsAlmostEqual(segment2.End.Position.Z)
        && segment1.Start.Position.Z.IsAlmostEqual(segment2.Start.Position.Z);


    /// <summary>
    /// If the lines share an endpoint within 0.001 or are parallel, intersections at either line's
    /// ends are rejected. Segments that merely join end to end therefore do not count as crossing.
    /// </summary>
    private bool DoSegmentsCross(Line2D segment1, Line2D segment2, out Point2D? intersection)
    {
        bool excludeEndPoints = segment1.StartPoint.AlmostEqual(segment2.StartPoint, 0.001) ||
                                segment1.EndPoint.AlmostEqual(segment2.EndPoint, 0.001) ||
                                segment1.StartPoint.AlmostEqual(segment2.EndPoint, 0.001) ||
                                segment1.EndPoint.AlmostEqual(segment2.StartPoint, 0.001) ||
                                segment1.Direction.IsParallelTo(segment2.Direction);
        return IsLineACrossLineB(segment1, segment2, excludeEndPoints, out intersection);
    }

    /// <summary>
    /// Compares XY unit directions within tolerance. A reversal counts as a change of direction.
    /// </summary>
    private bool IsPartOfPrevious(IRouteSegment segment, IRouteSegment prevSegment)
    {
        Vector2 prevDir = GetDirection(prevSegment);
        Vector2 currDir = GetDirection(segment);
        return prevDir.IsAlmostEqual(currDir);
    }

    /// <summary>
    /// Slides a window of three consecutive run lengths and counts the windows whose sum is under
    /// 3000 mm. Fewer than three runs give 0. Example: runs 0, 400, 600, 5000, 300 give window sums
    /// 1000, 6000 and 5900, so the count is 1.
    /// </summary>
    private int GetZigZagCount(List<double> partLengths, int zigZagPartCount = 3, double withinDistance = 3000)
    {
        int counter = 0;
        int length = partLengths.Count;
        if (partLengths.Count - 1 >= zigZagPartCount - 1)
        {
            for (int i = 0; i <= length - zigZagPartCount; i++)
            {
                if (partLengths.Skip(i).Take(zigZagPartCount).Sum() < withinDistance)
                {
                    counter++;
                }
            }
        }
        return counter;
    }

    private double GetPercentageTravelledInside(Line2D line, Polygon2D polygon)
        => GetPercentageTravelledInside(line, polygon, out _);
    /// <summary>
    /// Walks from the line's start through each crossing point to its end, toggling inside and
    /// outside starting from whether the start is enclosed. Points are taken in the order the edges
    /// are listed. Example: a 1000 mm line starting outside with points at 200 then 700 mm has 500
    /// mm inside, which gives 0.5.
    /// </summary>
    private double GetPercentageTravelledInside(Line2D line, Polygon2D polygon, out List<Line2D> outline)
    {
        var vertices = polygon.Vertices.ToList();
        outline = GetLines(vertices);
        List<Point2D> intersections = new List<Point2D>();
        // The predicate is run for its side effect of filling intersections, and ToList forces it
        // to run.
        outline.Where(l =>
        {
            bool crosses = IsLineACrossLineB(l, line, false, out Point2D? intersection);
            if (crosses && intersection.HasValue)
            {
                intersections.Add(intersection.Value);
            }
            return crosses;
        }).ToList();
        var startEnclosed = polygon.EnclosesPoint(line.StartPoint);
        var endEnclosed = polygon.EnclosesPoint(line.EndPoint);

        bool inside = startEnclosed;
        double totalLength = line.Length;
        double outsideLength = 0;
        double insideLength = 0;
        // With no crossings, the line counts as wholly inside if either end is enclosed, and
        // otherwise as wholly outside.
        if (intersections.Count == 0)
            return startEnclosed || endEnclosed ? 1 : 0;
        for (int i = 0; i <= intersections.Count; i++)
        {
            Point2D start, end;
            if (i == 0)
            {
                start = line.StartPoint;
                end = intersections[i];
            }
            else if (i < intersections.Count)
            {
                start = intersections[i - 1];
                end = intersections[i];
            }
            else
            {
                start = intersections[i - 1];
                end = line.EndPoint;
            }

            double length = (end - start).Length;
            if (inside)
                insideLength += length;
            else
                outsideLength += length;
            inside = !inside;
        }

        var percentageInside = insideLength / totalLength;
        if (percentageInside > 1)
            percentageInside = 1;

        return percentageInside;
    }


    /// <summary>
    /// Divides each value by maxValue. A maxValue of 0 yields infinity, or NaN for zero values.
    /// </summary>
    private Dictionary<ObstacleType, double> ToPercentageDicionary(Dictionary<ObstacleType, double> valueDictionary, double maxValue)
    {
        Dictionary<ObstacleType, double> percentageDictionary = new Dictionary<ObstacleType, double>();
        foreach (var pair in valueDictionary)
        {
            percentageDictionary.Add(pair.Key, pair.Value / maxValue);
        }
        return percentageDictionary;
    }

    private Polygon2D GetPolygon(Obstacle obstacle) => GetPolygon(GetVertecies(obstacle));
    private List<IVector2> GetVertecies(Obstacle obstacle) => obstacle.Geometry.Data.Outline.Vertices.ToList();
    private Polygon2D GetPolygon(List<IVector2> vertices) => new Polygon2D(vertices.Select(_v => new Point2D(_v.X, _v.Y)).ToArray());
    /// <summary>
    /// Builds the closed ring of edge lines for one obstacle's outline.
    /// </summary>
    private List<Line2D> GetOutlines(Obstacle obstacle)
    {
        var vertices = GetVertecies(obstacle);
        var polygon = GetPolygon(vertices);
        return GetLines(vertices);
    }
    /// <summary>
    /// Wraps the last vertex back to the first, so n vertices give n lines.
    /// </summary>
    private List<Line2D> GetLines(List<IVector2> vertices)
        => vertices.Select((v1, i) =>
        {
            var index = i + 1 < vertices.Count ? i + 1 : 0;
            var v2 = vertices[index];
            return new Line2D(new Point2D(v1.X, v1.Y), new Point2D(v2.X, v2.Y));
        }).ToList();
    private List<Line2D> GetLines(List<Point2D> vertices)
        => vertices.Select((v1, i) =>
        {
            var index = i + 1 < vertices.Count ? i + 1 : 0;
            var v2 = vertices[index];
            return new Line2D(new Point2D(v1.X, v1.Y), new Point2D(v2.X, v2.Y));
        }).ToList();


    private bool IsLineACrossLineB(Line2D line1, Line2D line2, bool excludeEndPoints) => IsLineACrossLineB(line1, line2, excludeEndPoints, out _);
    /// <summary>
    /// A zero-length line never crosses when end points are excluded. Otherwise it counts only if
    /// line1 starts where line2 ends, within 0.001, and intersection stays null. In all other cases
    /// the crossing point of the two infinite lines must lie on both segments.
    /// </summary>
    private bool IsLineACrossLineB(Line2D line1, Line2D line2, bool excludeEndPoints, out Point2D? intersection)
    {
        intersection = null;
        if (line1.Length == 0 || line2.Length == 0)
        {
            // the algorithm doesn't take points or their lines into consideration => if the other line is short, then for this purpose check if their start and endpoints are equal and return
            if (excludeEndPoints)
                return false;
            return line1.StartPoint.AlmostEqual(line2.EndPoint, 0.001);
        }
        intersection = line1.IntersectWith(line2);
        if (intersection != null)
        {
            if (!IsPointInMiddleOfLine(line1, (Point2D)intersection, excludeEndPoints))
                return false;
            if (!IsPointInMiddleOfLine(line2, (Point2D)intersection, excludeEndPoints))
                return false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs a bounding-box check first, then a perpendicular-distance check of 0.001. With
    /// excludeEndPoints, points within 0.001 of either end are rejected.
    /// </summary>
    private bool IsPointInMiddleOfLine(Line2D line, Point2D point, bool excludeEndPoints, bool onlyBoundingBoxCheck = false)
    {
        double lowerX = Math.Min(line.StartPoint.X, line.EndPoint.X);
        double upperX = Math.Max(line.StartPoint.X, line.EndPoint.X);
        double lowerY = Math.Min(line.StartPoint.Y, line.EndPoint.Y);
        double upperY = Math.Max(line.StartPoint.Y, line.EndPoint.Y);

        if (excludeEndPoints)
        {
            if (line.EndPoint.DistanceTo(point) < 0.001f)
                return false;
            if (line.StartPoint.DistanceTo(point) < 0.001f)
                return false;
        }

        if (!(point.X >= lowerX && point.X <= upperX))
            return false;
        if (!(point.Y >= lowerY && point.Y <= upperY))
            return false;
        return onlyBoundingBoxCheck ? true : GetClosestDistanceToLine(line, point) <= 0.001f;
    }

    /// <summary>
    /// Passing true limits the closest point to the segment, so ends count as candidates.
    /// </summary>
    private double GetClosestDistanceToLine(Line2D line2D, Point2D point2D)
    {
        return line2D.ClosestPointTo(point2D, true).DistanceTo(point2D);
    }



    /// <summary>
    /// Normalizing a zero vector gives NaN. ExtractInfo calls this only on segments with non-zero
    /// XY length.
    /// </summary>
    private Vector2 GetDirection(IRouteSegment segment) => Vector2.Normalize(GetVector(segment));
    private double GetLength(IRouteSegment segment)
    {
        var vector = GetVector(segment);
        return Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
    }
    /// <summary>
    /// Takes the XY difference of the end and start points at float precision, ignoring Z.
    /// </summary>
    private Vector2 GetVector(IRouteSegment segment) => new Vector2((float)(segment.End.Position.X - segment.Start.Position.X), (float)(segment.End.Position.Y - segment.Start.Position.Y));
}

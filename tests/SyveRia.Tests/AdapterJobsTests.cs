using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using SyveRia.Adapter.Services;
using SyveRia.Extensions;
using SyveRia.Services;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using Xunit;
using static SyveRia.Tests.AdapterHost;
using AutoRouterRoom = SyveRia.Models.AutoRouterRoom;
using Point2 = SyveRia.Models.Geometry.Point2<double>;

namespace SyveRia.Tests
{
    [Collection("Adapter")]
    public class AdapterJobsTests
    {
        private readonly AdapterHost _host;

        public AdapterJobsTests(AdapterHost host) { _host = host; }

        private static Point2D P2(BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IVector3 v) => new Point2D(v.X, v.Y);

        private static List<Point2D> Points(IRoute route) => route.Segments.Select(s => P2(s.Start.Position)).ToList();

        private static double DistanceToPolyline(Point2D p, List<Point2D> line) =>
            line.Count == 1 ? p.DistanceTo(line[0]) : line.Zip(line.Skip(1), (a, b) => new LineSegment2D(a, b).ClosestPointTo(p).DistanceTo(p)).Min();

        [Fact]
        public void Radiator_room_with_two_terminals_and_an_obstacle_is_routed_around_it()
        {
            // T1 on the wall beside the start, T2 on the far wall; the column stands against the first wall
            // on the way along it, which is where the routes run without it.
            var terminals = new List<Terminal> { Radiator("T1", 1000), Radiator("T2", 4000, 2800) };
            var column = Column("C1", 2500, 3500, 0, 600);
            // Its inside, 1 mm in from the faces (a route may run along a face).
            var inside = new Polygon2D(new Point2D(2501, 1), new Point2D(3499, 1), new Point2D(3499, 599), new Point2D(2501, 599));

            var result = _host.Service.Solve(Parameter(new List<Room> { Room("R1", 0, 6000) }, terminals, column));

            Assert.Null(result.Error);
            Assert.NotEmpty(result.Solutions);
            foreach (var solution in result.Solutions)
            {
                var mains = solution.Routes.Where(r => r.RouteType == RouteType.InstallationNetwork).ToList();
                // The main supply and return leave from the start point (100, 100).
                Assert.Equal(2, mains.Count);
                Assert.All(mains, m => Assert.True(Points(m)[0].DistanceTo(new Point2D(100, 100)) <= 100));
                // Each connection point of each terminal starts a radiator route that ends on the main route of its type.
                foreach (var connection in terminals.SelectMany(t => t.ConnectionPoints))
                {
                    var route = solution.Routes.Single(r => r.RouteType == RouteType.Radiator && r.ConnectionType == connection.Type
                        && P2(r.Segments.First().Start.Position).DistanceTo(P2(connection.Position)) <= 50);
                    Assert.Equal(connection.Position.Z, route.Segments.First().Start.Position.Z);
                    Assert.True(DistanceToPolyline(Points(route).Last(), Points(mains.Single(m => m.ConnectionType == connection.Type))) <= 100);
                }
                // No route runs through the column: points every 10 mm along each leg stay outside it.
                foreach (var points in solution.Routes.Select(Points))
                    for (var i = 1; i < points.Count; i++)
                    {
                        var steps = (int)(points[i - 1].DistanceTo(points[i]) / 10) + 1;
                        for (var s = 0; s <= steps; s++)
                        {
                            var p = points[i - 1] + (points[i] - points[i - 1]) * ((double)s / steps);
                            Assert.False(inside.EnclosesPoint(p), $"{p} in the column");
                        }
                    }
            }
        }

        [Fact]
        public void Radiator_routes_leave_their_connections_straight_down_for_the_starting_offset()
        {
            // 054 routes each connection pipe first along the connection's direction (down) through
            // the grid cells of its starting offset (one or two 50 mm steps), and the search goes on
            // from the last of them: every first leg drops at least 100 mm before it turns.
            var result = _host.Service.Solve(Parameter(new List<Room> { Room("R1", 0, 6000) }, new List<Terminal> { Radiator("T1", 1000), Radiator("T2", 4000) }));

            Assert.Null(result.Error);
            var routes = result.Solutions.SelectMany(s => s.Routes).Where(r => r.RouteType == RouteType.Radiator).ToList();
            Assert.NotEmpty(routes);
            foreach (var first in routes.Select(r => r.Segments.First()))
            {
                Assert.Equal(P2(first.Start.Position), P2(first.End.Position));
                Assert.True(first.Start.Position.Z - first.End.Position.Z >= 100, $"first leg drops {first.Start.Position.Z - first.End.Position.Z} mm");
            }
        }

        [Fact]
        public void A_terminal_with_no_way_to_it_ends_in_the_adapters_routing_failure()
        {
            // T2 lies beyond the room: the grid has no cells on the way to it, so the engine finds no route.
            // The engine (054) throws then; the adapter reports it as its routing failure, which the
            // service app's router turns into an error result.
            var parameter = Parameter(new List<Room> { Room("R1", 0, 3000) }, new List<Terminal> { Radiator("T1", 1000), Radiator("T2", 10000) });

            var error = Assert.Throws<MADException>(() => _host.Service.Solve(parameter));

            Assert.EndsWith("RAD_ROUTING_FAILED", error.ErrorCode);
        }

        [Fact]
        public void Parameter_and_result_conversions_keep_the_points_and_ids()
        {
            var parameter = Parameter(new List<Room> { Room("R1", 0, 6000) }, new List<Terminal> { Radiator("T1", 1000), Radiator("T2", 4000) });
            RadiatorConnectionsRouteParameters legacy = null;
            RadiatorConnectionsRouteResults legacyResult = null;
            OnParameterConversionCompletedHandler converted = (s, a) => legacy = (RadiatorConnectionsRouteParameters)a.LegacyParameter;
            OnRoutingCompletedHandler routed = (s, a) => legacyResult = (RadiatorConnectionsRouteResults)a.Result;
            _host.Service.OnParameterConversionCompleted += converted;
            _host.Service.OnRoutingCompleted += routed;
            BelviLix.AutoDesign.Models.Interfaces.IMADResult result;
            try { result = _host.Service.Solve(parameter); }
            finally
            {
                _host.Service.OnParameterConversionCompleted -= converted;
                _host.Service.OnRoutingCompleted -= routed;
            }

            // MADParameter → engine parameter: ids, connection points, room outline and start point.
            Assert.Equal(new[] { "T1", "T2" }, legacy.Radiators.Select(r => r.UserCode));
            foreach (var (terminal, radiator) in parameter.Space.Terminals.Zip(legacy.Radiators, (t, r) => (t, r)))
            {
                var supply = terminal.ConnectionPoints.Single(c => c.Type == ConnectionType.Supply).Position;
                var @return = terminal.ConnectionPoints.Single(c => c.Type == ConnectionType.Return).Position;
                Assert.Equal(new Point3D(supply.X, supply.Y, supply.Z), radiator.SupplyConnection.Position);
                Assert.Equal(new Point3D(@return.X, @return.Y, @return.Z), radiator.ReturnConnection.Position);
            }
            var room = legacy.Space.Rooms.Single();
            Assert.Equal("R1", room.Id);
            Assert.Equal(new[] { (0d, 0d), (6000d, 0d), (6000d, 3000d), (0d, 3000d) }, room.AreaPoints.Select(p => (p.X, p.Y)).Distinct());
            Assert.Equal((100d, 100d), (legacy.Options.StartPoint.X, legacy.Options.StartPoint.Y));

            // Engine result → MADResult: one solution a result, each found route's points in order.
            Assert.Equal(legacyResult.Results.Count, result.Solutions.Count());
            foreach (var (legacySolution, solution) in legacyResult.Results.Zip(result.Solutions, (l, s) => (l, s)))
            {
                var legacyRoutes = new[] { legacySolution.MainRoute }.Concat(legacySolution.RadiatorRoutes.Where(r => r.RouteFound))
                    .SelectMany(r => new[] { r.SupplyRoute, r.ReturnRoute }).Where(r => r != null).ToList();
                Assert.Equal(legacyRoutes.Count, solution.Routes.Count());
                foreach (var (points, route) in legacyRoutes.Zip(solution.Routes, (p, r) => (p, r)))
                    Assert.Equal(points.Select(p => (p.X, p.Y, p.Z)), route.Segments.Select(s => (s.Start.Position.X, s.Start.Position.Y, s.Start.Position.Z)));
            }
        }

        [Fact]
        public void Whole_room_underfloor_search_with_a_half_second_budget_still_fills_the_room()
        {
            // The whole-room setting with the experimental version off runs 045's deployed search,
            // whose iteration budget comes from MaxTimeMs; the wall clock (UserTimeOutMs) is left
            // wide so only that budget bounds it.
            var parameters = new BranchAndBoundRouteParameters
            {
                Room = new AutoRouterRoom { Area = new Polygon2D(new Point2D(0, 0), new Point2D(1200, 0), new Point2D(1200, 1000), new Point2D(0, 1000)) },
                Obstacles = new List<SyveRia.Models.Obstacle>(),
                ExternalWalls = new List<ExternalWall>(),
                StartPoint = new Point2D(100, 100),
                EnteringPoint = new Point2D(0, 100),
                PipeDistance = 200,
                DistanceFromWall = 100,
                MaxTimeMs = 500,
                UserTimeOutMs = 60000,
                MaxEmptyAreaPercentage = 0,
                RouterSetting = RouterSetting.TopUnderfloorHeating,
                FlagUseExperimentalVersion = false,
                PostProcessOperations = UnderfloorHeating.Common.Enums.RoutePostProcessOperations.None,
            };

            var result = BelviLix.AutoDesign.Common.Services.DIContainer.Instance.Resolve<IBranchAndBoundRouter>().Route(parameters);

            // The best loop found runs through every free cell of the grid the router built, not just the
            // first steps from the start (the engine may fall short by its 0.05 m2 tolerance: one cell).
            var available = parameters.Grid.GetAvailableCells();
            var cells = result.GridRoutes.Max(r => r.GridPath.Select(c => parameters.Grid.GetNearestCell(c.Point.Value)).Distinct().Count());
            Assert.True(cells >= available.Count - 1, $"{cells} of {available.Count} cells");
        }

        [Fact]
        public void Underfloor_area_grid_puts_a_cold_cells_neighbours_just_below_and_just_above_east_in_its_east_slot()
        {
            // The area grid the experimental router walks, built as the routing library builds it: a
            // 300 mm cold band of 100 mm cells along the external (left) wall, 200 mm cells beyond it.
            var services = BelviLix.AutoDesign.Common.Services.DIContainer.Instance;
            var grid = new AreaGrid2D(services.Resolve<SyveRia.Interfaces.IRoomGeometryService>(), services.Resolve<ICellAreaAndInterConnectionsService>());
            var room = new AutoRouterRoom { Area = new Polygon2D(new Point2D(0, 0), new Point2D(2000, 0), new Point2D(2000, 1600), new Point2D(0, 1600)) };
            var wall = new ExternalWall { InnerLine = new Line2D(new Point2D(0, 0), new Point2D(0, 1600)) };
            var user = new SyveRia.Models.UserParameters { PipeDistance = 200, ThickerPipeDistance = 100, ThickerPipingNearExternalWall = true, ColdAreaDistance = 300, DistanceFromWall = 100 };

            grid.BuildGrid(room, new List<SyveRia.Models.Obstacle>(), new List<ExternalWall> { wall }, new Point2D(300, 100), new Point2D(0, 100), user, new SyveRia.Models.RoutingParameters());

            // From the cold cell at (200, 400) the cells at (500, 300) and (500, 500) lie 18.4 degrees
            // below and above east (341.6 and 18.4): both are nearest to the 0 key.
            var cold = grid.FreeAreaCells.Single(c => c.Point.Value == new Point2D(200, 400));
            Assert.True(cold.IsInColdArea);
            Assert.Equal(new[] { (500d, 300d), (500d, 500d) }, cold.NeighborCells[0].Select(c => (c.Point.Value.X, c.Point.Value.Y)).OrderBy(p => p.Item2));
        }

        private static AutoRouterRoom SquareRoom(string name, double x0, double x1) => new AutoRouterRoom
        {
            Name = name,
            AreaPoints = new[] { new Point2(x0, 0), new Point2(x1, 0), new Point2(x1, 1000), new Point2(x0, 1000) },
        };

        [Fact]
        public void A_path_segment_crossing_a_room_is_cut_to_the_stretch_inside_and_one_touching_its_corner_is_not()
        {
            var crossing = new[] { new Point3D(-500, 500, 0), new Point3D(1500, 500, 0) };
            var cornerTouching = new[] { new Point3D(-500, 500, 0), new Point3D(500, -500, 0) };

            var roomPaths = new ReferencePathCutterService().GetRoomPaths(new[] { crossing, cornerTouching }, 20, new[] { SquareRoom("R1", 0, 1000) });

            var segment = Assert.Single(Assert.Single(roomPaths).ReferenceSegments);
            Assert.Equal((new Point3D(0, 500, 0), new Point3D(1000, 500, 0)), (segment.StartPoint, segment.EndPoint));
        }

        [Fact]
        public void Reflection_clone_of_a_space_copies_its_room_list_and_the_rooms_points()
        {
            var shared = SquareRoom("A", 0, 1000);
            var space = new SyveRia.Models.AutoRouterSpace { Rooms = new List<AutoRouterRoom> { shared, shared, SquareRoom("B", -1000, 0) } };

            var clone = space.SyveRiaClone();
            ((List<AutoRouterRoom>)clone.Rooms).Add(SquareRoom("C", 1000, 2000));
            clone.Rooms.First().AreaPoints[0].X = 500;

            // The original keeps its three rooms and their points; the clone's rooms are copies, and the
            // room listed twice is still one room there.
            Assert.Equal(new[] { "A", "A", "B" }, space.Rooms.Select(r => r.Name));
            Assert.Equal(0, shared.AreaPoints[0].X);
            var rooms = clone.Rooms.ToList();
            Assert.Equal(new[] { "A", "A", "B", "C" }, rooms.Select(r => r.Name));
            Assert.NotSame(shared, rooms[0]);
            Assert.Same(rooms[0], rooms[1]);
            Assert.Equal(1000, rooms[0].AreaPoints[1].X);
        }

        [Fact]
        public void Cached_room_lookup_of_points_at_the_same_distance_from_the_origin_finds_each_points_own_room()
        {
            var rooms = new[] { SquareRoom("A", 0, 1000), SquareRoom("B", -1000, 0) };
            var finder = new RoomFinderCache(new RoomFinder(rooms));

            Assert.Equal("A", finder.FindRoomInPt(new Point2D(600, 800)).Name);
            Assert.Equal("B", finder.FindRoomInPt(new Point2D(-600, 800)).Name);
        }
    }
}

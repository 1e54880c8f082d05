/*
 * Resolves the ML services from the one shared MLHost container and runs them on a small two-room
 * radiator parameter, checking predictions, scores and route measurements. The underfloor tests
 * first set the static MLHost.Legacy, because the conversion MLHost registers returns that object
 * for any MADParameter. Tests marked X64Fact are skipped on other OS architectures. The
 * missing-model test clears a private static cache in MLPredictionService so the models are loaded
 * again from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviLix.AutoDesign.ML.Core.Services;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;
using BelviLix.AutoDesign.ML.Service.Interfaces.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using MathNet.Spatial.Euclidean;
using UserParameters = SyveRia.Models.UserParameters;
using AutoRouterRoom = SyveRia.Models.AutoRouterRoom;
using SyveRia.Models.Geometry;
using UnderfloorHeating.Common.Models;
using Xunit;
using RCParameters = BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections.RoutingParameters;
using UFHParameters = BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating.RoutingParameters;

namespace ML.Tests
{
    /// <summary>
    /// Joining the ML collection gives the constructor the single MLHost fixture. Tests in one
    /// collection run one after another, which matters because they write the static MLHost.Legacy.
    /// </summary>
    [Collection("ML")]
    public class MLJobsTests
    {
        private readonly MLHost host;

        public MLJobsTests(MLHost host) => this.host = host;

        /// <summary>
        /// Extrusions are 2500 high, and the outline takes the points as given without repeating
        /// the first.
        /// </summary>
        private static Geometry Outline(params (double x, double y)[] pts) => new Geometry
        {
            Type = GeometryType.Extrusion,
            ExtrusionData = new ExtrusionGeometryData { Height = 2500, Outline = new Polygon2(pts.Select(p => new Vector2(p.x, p.y))) },
        };

        /// <summary>
        /// Corners run (x0,y0), (x1,y0), (x1,y1), (x0,y1). For example, Box(0, 0, 4000, 3000) is
        /// the 4 x 3 m kitchen.
        /// </summary>
        private static Geometry Box(double x0, double y0, double x1, double y1) => Outline((x0, y0), (x1, y0), (x1, y1), (x0, y1));

        /// <summary>A kitchen and a living room side by side inside outer walls, one radiator in the kitchen.</summary>
        private static MADParameter RadiatorParameter() => new MADParameter
        {
            Options = new Options
            {
                CountryCode = "FI",
                DesignDomain = DesignDomain.RadiatorHeating,
                MLEnabled = true,
                RouteOptions = new RouteOptions
                {
                    RouteConfigurationType = RouteConfigurationType.Parallel,
                    StartList = new List<RoutePoint> { new RoutePoint(new Vector2(100, 100), new Vector2(1, 0)) },
                    EndList = new List<RoutePoint>(),
                    SegmentSpacing = 100,
                },
                RoutePreferences = new RoutePreferences { PreferWalls = PreferenceImpact.MaximizeAvailability },
            },
            Space = new Space
            {
                Rooms = new List<Room>
                {
                    new Room { Id = "R1", Type = RoomType.Kitchen, Geometry = Box(0, 0, 4000, 3000) },
                    new Room { Id = "R2", Type = RoomType.LivingRoom, Geometry = Box(4000, 0, 8000, 3000) },
                },
                Obstacles = new List<Obstacle>
                {
                    new Obstacle { Id = "W1", Type = ObstacleType.OuterWall, Geometry = Box(-200, -200, 8200, 0) },
                    new Obstacle { Id = "W2", Type = ObstacleType.InnerWall, Geometry = Box(3950, 0, 4050, 3000) },
                },
                Terminals = new List<Terminal>
                {
                    new Terminal { Id = "T1", Type = TerminalType.Radiator, Geometry = Box(1000, 100, 2000, 200),
                        ConnectionPoints = new List<ConnectionPoint>
                        {
                            new ConnectionPoint(ConnectionType.Return, new Vector3(1950, 150, 100), new Vector3(0, 0, -1)),
                            new ConnectionPoint(ConnectionType.Supply, new Vector3(1050, 150, 100), new Vector3(0, 0, -1)),
                        } },
                },
            },
        };

        [X64Fact]
        public void RadiatorConnectionParameterTakesTheModelsPrediction()
        {
            var parameter = RadiatorParameter();

            // AdjustParameter changes the parameter in place: it sets Options.MLMeta and the room
            // weights asserted below.
            host.Container.Resolve<IRadiatorConnectionMLServices>().AdjustParameter(parameter);

            // Far from wall preferred: the classifier and the nearest cluster agree on category 1,
            // so the regression model raises the wall cost and the confidence is the cluster density.
            var prediction = Assert.IsType<RCParameters>(parameter.Options.MLMeta);
            Assert.Equal(3.0, prediction.PreferWallsCost);
            Assert.Equal(1, prediction.ReturnRouteSide);
            // Math.Exp(-0.01 / 0.045) is about 0.8007, compared to 4 decimal places.
            Assert.Equal(Math.Exp(-0.1 * 0.1 / (2 * 0.15 * 0.15)), prediction.ConfidenceLevel, 4);
            // The weights follow the order of Space.Rooms: kitchen first (1.5), then the living
            // room (1.0).
            Assert.Equal(new[] { 1.5f, 1.0f }, parameter.Space.Rooms.Select(r => r.Weight));
        }

        /// <summary>
        /// Consecutive points become segments at z = 0, so n points give n - 1 segments and a
        /// single point gives an empty route. Every route is a supply route.
        /// </summary>
        private static Route Route(RouteType type, params (double x, double y)[] pts)
        {
            var route = new Route(ConnectionType.Supply) { RouteType = type };
            for (int i = 1; i < pts.Length; i++)
                route.AddSegment(new RouteSegment(new Vector3(pts[i - 1].x, pts[i - 1].y, 0), new Vector3(pts[i].x, pts[i].y, 0)));
            return route;
        }

        [Fact]
        public void RadiatorConnectionResultIsScoredFromItsRoutes()
        {
            var parameter = RadiatorParameter();
            // The clearance is set here, not in RadiatorParameter, so only the scoring test uses
            // it.
            parameter.Options.RouteOptions.WallClearance = 100;
            // Along the kitchen, then up to the radiator.
            var inRoom = new RoutingSolution { Routes = new List<Route> { Route(RouteType.Main, (100, 500), (1050, 500)), Route(RouteType.Connection, (1050, 500), (1050, 150)) } };
            // The same, then on through the inner wall into the living room with bends.
            var throughWall = new RoutingSolution { Routes = new List<Route>
            {
                Route(RouteType.Main, (100, 500), (1050, 500), (1050, 800), (5000, 800), (5000, 1200), (6000, 1200)),
                Route(RouteType.Connection, (1050, 500), (1050, 150)),
            } };
            // The scores come back in the same order as Solutions.
            var result = new MADResult { Solutions = new List<RoutingSolution> { inRoom, throughWall } };

            // Score returns the scores and also writes each one into its solution's
            // MetaData.Score.
            var scores = host.Container.Resolve<IScoreService>().Score(result, parameter);

            Assert.Equal(2, scores.Length);
            Assert.All(scores, s => Assert.InRange(s, 0.0, 1.0));
            // The second solution adds about 5.3 m of main route, three more bends and a crossing
            // of the inner wall at x = 3950..4050.
            Assert.True(scores[1] > scores[0], $"wall crossing and bends should weigh more: {scores[0]} vs {scores[1]}");
            // The cast matches MetaData.Score, which holds floats, so the doubles are compared
            // after the same narrowing.
            Assert.Equal(scores.Select(s => (float)s), result.Solutions.Select(s => s.MetaData.Score));
        }

        [Fact]
        public void RouteInformationMeasuresTheLengthNearTheWallAndInsideAColumn()
        {
            var parameter = RadiatorParameter();
            // The column spans x 400..600 and y 700..800, so the route at x = 500 passes through
            // its whole depth.
            parameter.Space.Obstacles.Add(new Obstacle { Id = "C1", Type = ObstacleType.GenericObstacle, Geometry = Box(400, 700, 600, 800) });
            // Straight out from the outer wall, through the column.
            var solution = new RoutingSolution { Routes = new List<Route> { Route(RouteType.Main, (500, 50), (500, 1050)) } };

            var info = host.Container.Resolve<IRouteInformationService>().ExtractInfo(solution, parameter);

            // Near the wall up to 200.1 mm from it: 150 mm of the 1 m route; 100 mm inside the column.
            Assert.Equal(0.15, info.TotalNearToWallTravelPercentage, 2);
            // From y 50 to 1050 the route is 1000 mm long. The column's 100 mm gives 0.1. The
            // near-wall stretch of 150.1 mm rounds to 0.15 at two decimals.
            Assert.Equal(0.1, info.TotalInsideObstacleTravelPercentage, 3);
        }

        /// <summary>
        /// Builds a 4 x 3 m room for the legacy underfloor router: one external wall along its y =
        /// 0 edge, no obstacles, and only the cold-area distance varying between callers.
        /// </summary>
        private static BranchAndBoundRouteParameters UfhRoom(double coldArea)
        {
            var legacy = new BranchAndBoundRouteParameters(new UserParameters
            {
                PipeDistance = 150, ThickerPipeDistance = 100, ThickerPipingNearExternalWall = true,
                ColdAreaDistance = coldArea, DistanceFromWall = 50,
            });
            var env = legacy.Ufh2DEnvParameters;
            env.ActiveRoom = new AutoRouterRoom { AreaPoints = new[] { new Point2<double>(0, 0), new Point2<double>(4000, 0), new Point2<double>(4000, 3000), new Point2<double>(0, 3000) } };
            env.ExternalWalls = new List<ExternalWall> { new ExternalWall { InnerLine = new Line2D(new Point2D(0, 0), new Point2D(4000, 0)) } };
            env.Obstacles = new List<SyveRia.Models.Obstacle>();
            // The entering point and the start point are both the corner (4000, 3000), opposite
            // the external wall.
            env.RouteEnteringPoint = env.RouteStartPoint = new Point2D(4000, 3000);
            return legacy;
        }

        [X64Fact]
        public void UnderfloorHeatingRoomIsClassifiedFromItsFeatures()
        {
            // This must be set before AdjustParameter, because the conversion reads MLHost.Legacy
            // when it runs.
            MLHost.Legacy = UfhRoom(coldArea: 500);
            var parameter = RadiatorParameter();
            // Only the domain changes. The underfloor features come from Legacy through the
            // conversion, not from this parameter's rooms.
            parameter.Options.DesignDomain = DesignDomain.UnderfloorHeating;

            host.Container.Resolve<IUnderfloorHeatingMLServices>().AdjustParameter(parameter);

            // One external wall with thicker piping and a 500 mm cold area: category 4, which the
            // routing model turns into the strongest path-follow preference.
            var prediction = Assert.IsType<UFHParameters>(parameter.Options.MLMeta);
            Assert.Equal(2, prediction.PathFollowCellPreference);
            Assert.Equal(3, prediction.ExternalWallCellValue);
            Assert.Equal(new[] { 1f, 1f }, prediction.StartPoint);
        }

        [X64Fact]
        public void UnderfloorHeatingRoomWithARoundColumnIsClassified()
        {
            // The 16 vertices lie on a 150 mm radius around (2000, 1500), 22.5 degrees apart. The
            // square column is 300 x 300 mm.
            var legacy = UfhRoom(coldArea: 500);
            // A round column of 16 sides, then a square one.
            legacy.Ufh2DEnvParameters.Obstacles = new List<SyveRia.Models.Obstacle>
            {
                new SyveRia.Models.Obstacle { Polygon2D = new Polygon2D(Enumerable.Range(0, 16).Select(i => new Point2D(2000 + 150 * Math.Cos(i * Math.PI / 8), 1500 + 150 * Math.Sin(i * Math.PI / 8)))) },
                new SyveRia.Models.Obstacle { Polygon2D = new Polygon2D(new[] { new Point2D(500, 500), new Point2D(800, 500), new Point2D(800, 800), new Point2D(500, 800) }) },
            };
            MLHost.Legacy = legacy;
            var parameter = RadiatorParameter();
            parameter.Options.DesignDomain = DesignDomain.UnderfloorHeating;

            host.Container.Resolve<IUnderfloorHeatingMLServices>().AdjustParameter(parameter);

            // Only the prediction's type is checked, so the test passes whenever classification
            // completes with both column shapes.
            Assert.IsType<UFHParameters>(parameter.Options.MLMeta);
        }

        [X64Fact]
        public void MissingModelFileStopsTheAdjustment()
        {
            // The field is private and static, so reflection is the only way to drop the cached
            // instance.
            var instance = typeof(MLPredictionService).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static);
            var model = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "rc_fe_model.onnx");
            var service = host.Container.Resolve<IRadiatorConnectionMLServices>();
            var parameter = RadiatorParameter();
            // The model is moved away before the cache is cleared, so the reload that follows
            // cannot find it.
            File.Move(model, model + ".away");
            try
            {
                // The target is null because the field is static. A null value forces the next
                // call to build a new instance.
                instance.SetValue(null, null);
                // ThrowsAny also accepts subclasses such as FileNotFoundException.
                var error = Assert.ThrowsAny<IOException>(() => service.AdjustParameter(parameter));
                Assert.Contains("rc_fe_model.onnx", error.Message);
                // The failed call leaves MLMeta null rather than half-filled.
                Assert.Null(parameter.Options.MLMeta);
            }
            finally
            {
                // The model is put back even when an assertion fails, so later tests in the
                // collection still find it.
                File.Move(model + ".away", model);
            }
            // Nothing half-loaded stays behind: the next call loads the models and predicts.
            service.AdjustParameter(parameter);
            Assert.NotNull(parameter.Options.MLMeta);
        }
    }

    /// <summary>OpenCvSharp, which draws the floor plans and measures the rooms, has no Arm runtime.</summary>
    public sealed class X64FactAttribute : FactAttribute
    {
        public X64FactAttribute()
        {
            // This checks the operating system's architecture, not the process's. Setting Skip in
            // the constructor makes xUnit report the test as skipped instead of running it.
            if (System.Runtime.InteropServices.RuntimeInformation.OSArchitecture != System.Runtime.InteropServices.Architecture.X64)
                Skip = "OpenCvSharp has no Arm runtime";
        }
    }
}

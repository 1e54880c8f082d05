using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MathNet.Spatial.Euclidean;
using MLUfhRoutingLibrary.Interfaces;
using SkiaSharp;
using SyveRia.Enums;
using SyveRia.Models;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using Xunit;

namespace UnderfloorHeating.Tests
{
    /// <summary>
    /// The underfloor-heating jobs, each through the services the viewer's container resolves.
    /// </summary>
    public class UnderfloorHeatingJobsTests
    {
        private static T Resolve<T>() => UfhHost.Container.Resolve<T>();

        private static Polygon2D Rectangle(double width, double height) =>
            new Polygon2D(new[] { new Point2D(0, 0), new Point2D(width, 0), new Point2D(width, height), new Point2D(0, height) });

        /// <summary>
        /// Branch-and-bound parameters for an empty rectangular room, grid built by the program's builder.
        /// </summary>
        private static BranchAndBoundRouteParameters RoomParameters(double width, double height, double distanceFromWall, double maxEmptyAreaPercentage)
        {
            var parameters = new BranchAndBoundRouteParameters
            {
                Room = new AutoRouterRoom { Area = Rectangle(width, height) },
                Obstacles = new List<Obstacle>(),
                ExternalWalls = new List<ExternalWall>(),
                StartPoint = new Point2D(100, 100),
                EnteringPoint = new Point2D(0, 100),
                PipeDistance = 200,
                DistanceFromWall = distanceFromWall,
                MaxTimeMs = 2000,
                MaxEmptyAreaPercentage = maxEmptyAreaPercentage,
                FlagUseExperimentalVersion = false,
                StopOnFirstResult = true,
            };
            parameters.SetGridBuilder(Resolve<ITravelingSalesManGridBuilder>());
            return parameters;
        }

        private static List<(int x, int y)> PixelsWhere(SKBitmap bitmap, Func<SKColor, bool> colour) =>
            Enumerable.Range(0, bitmap.Width).SelectMany(x => Enumerable.Range(0, bitmap.Height).Select(y => (x, y)))
                .Where(p => colour(bitmap.GetPixel(p.x, p.y))).ToList();

        private static UfhRoutingParameters RoomPatternRequest(List<RoutingParameters> parameterSets) => new UfhRoutingParameters
        {
            RoutingMethod = RoutingPattern.None,
            CircuitArea = Rectangle(1600, 1200),
            Obstacles = new List<Obstacle>(),
            ExternalWalls = new List<ExternalWall>(),
            StartPoint = new Point2D(100, 100),
            RoomEnterPoint = new Point2D(0, 100),
            PipeDistance = 200,
            RoutingParameters = parameterSets,
        };

        [Fact]
        public async Task RoomPatternRouterGivesRankedLoopsInsideTheRoom()
        {
            var router = Resolve<IUnderfloorHeatingRoomPatternRouter>();

            // No parameter sets are passed, so the router takes the stored ones (RoutingSettings.json).
            var solutions = await router.FindRoomPatternsAsync(RoomPatternRequest(null));

            Assert.NotEmpty(solutions);
            Assert.All(solutions, s =>
            {
                Assert.True(s.Route.Count > 10);
                Assert.All(s.Route, p => Assert.True(p.X >= 0 && p.X <= 1600 && p.Y >= 0 && p.Y <= 1200, p.ToString()));
                Assert.Contains(s.RoutingParameterses.Single().Name, new[] { "WallFirst", "PathFollow" });
            });

            // Sets given by the caller win over the stored ones.
            var given = await router.FindRoomPatternsAsync(RoomPatternRequest(new List<RoutingParameters> { new RoutingParameters { Name = "Given", PathFollowCellPreference = PathFollowCellPreference.AvoidPathCells } }));
            Assert.Equal("Given", given.Single().RoutingParameterses.Single().Name);
        }

        [Fact]
        public void ObstaclesSurviveTheSerializableForm()
        {
            var request = RoomPatternRequest(null);
            request.Obstacles.Add(Obstacle.FromPolygon(Rectangle(400, 300), ObstacleType.Wall, 500, -500, 100));

            var received = UfhRoutingParameters.FromSerializableParameters(request.ToSerializableParameters());

            Assert.Equal(Rectangle(400, 300).Vertices, received.Obstacles.Single().Polygon2D.Vertices);
        }

        [Fact]
        public void CombinationsOutsideRowInstallationTryBothPathFollowOptions()
        {
            var combinations = Resolve<IRouteParameterCombinationsService>().GetAllCombinations(0, false, false, false);

            // Each of the 8 forward values once without and once with path following after one round.
            Assert.Equal(16, combinations.Count);
            Assert.Equal(8, combinations.Count(c => c.PathFollowAfterOneRound));
        }

        [Fact]
        public void BranchAndBoundRouteFillsTheGrid()
        {
            // No empty area is allowed: the loop must cover every free cell, though the wall band (100 mm) stays empty.
            var parameters = RoomParameters(1200, 1000, 100, 0);
            // The route as found, not moved toward the walls afterwards.
            parameters.PostProcessOperations = UnderfloorHeating.Common.Enums.RoutePostProcessOperations.None;
            var available = parameters.Grid.GetAvailableCells();

            var result = Resolve<IBranchAndBoundRouter>().Route(parameters);

            Assert.True(result.IsOk);
            var path = result.GridRoutes[0].GridPath.Select(c => parameters.Grid.GetNearestCell(c.Point.Value)).ToList();
            Assert.Equal(path.Count, path.Distinct().Count());
            Assert.All(path, c => Assert.Contains(c, available));
            Assert.All(path.Zip(path.Skip(1), (a, b) => Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y)), step => Assert.Equal(1, step));
            // The covered area may fall short of the required one by the engine's 0.05 m2 tolerance: one cell.
            Assert.True(path.Count >= available.Count - 1, $"{path.Count} of {available.Count} cells");
        }

        [Fact]
        public void SolutionIsDrawnToPngOfTheRoomsProportions()
        {
            var parameters = RoomParameters(1600, 1200, 0, 10);
            var result = Resolve<IBranchAndBoundRouter>().Route(parameters);
            var solution = Resolve<IResultGroupingService>().GetGroupedResults(result, parameters).Single();
            var file = Path.GetTempFileName();

            Resolve<IDrawingService>().Draw(parameters, solution, false, file);

            using (var bitmap = SKBitmap.Decode(file))
            {
                // maxDistance 500 with an offset of 50 on each side.
                Assert.Equal(600, bitmap.Width);
                Assert.Equal(600, bitmap.Height);
                // The supply pipe (red) runs along the walls, so its extent has the room's 4:3 shape.
                var red = PixelsWhere(bitmap, c => c == SKColors.Red);
                Assert.NotEmpty(red);
                double width = red.Max(p => p.x) - red.Min(p => p.x), height = red.Max(p => p.y) - red.Min(p => p.y);
                Assert.InRange(width / height, 1.28, 1.38);
            }
            File.Delete(file);
        }

        [Fact]
        public void StartPointDotIsDrawnCentredOnThePoint()
        {
            var builder = Resolve<UnderfloorHeating.Preview.Interfaces.IUfhGraphicsModelBuilder>();
            // Factor 1, origin (0,0) and height 100: the point (50,50) is drawn at pixel (50,50), a dot 20 wide.
            var dot = builder.GetStartPointModel(new Point2D(50, 50), 1, 20, new Point2D(0, 0), 100).Single();

            using (var bitmap = new SKBitmap(100, 100))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Empty);
                    builder.DrawGraphicsShapes(dot, canvas);
                }
                var drawn = PixelsWhere(bitmap, c => c.Alpha > 0);
                Assert.InRange(drawn.Average(p => p.x), 49, 51);
                Assert.InRange(drawn.Average(p => p.y), 49, 51);
            }
        }

        [Fact]
        public void DemoFileIsReadIntoTheViewersParameters()
        {
            // As UfhDemoViewerManager.ShowViewer does with the file beside the program.
            var environment = Resolve<IViewerParameterReader>().ReadParametersFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ufh_demo.json"));
            var parameters = Resolve<IBranchAndBoundParameterConverter>().GetAllRoutingVariables(environment, null, null);

            Assert.Equal(new[] { new Point2D(0, 0), new Point2D(3600, 0), new Point2D(3600, 3000), new Point2D(0, 3000) }, parameters.Room.Area.Vertices);
            var obstacle = parameters.Obstacles.Single();
            Assert.Equal(ObstacleType.KitchenIsland, obstacle.Type);
            Assert.Equal(4, obstacle.Polygon2D.VertexCount);
            Assert.Equal(new Line2D(new Point2D(0, 0), new Point2D(3600, 0)), parameters.ExternalWalls.Single().InnerLine);
            Assert.Equal(new Point2D(200, 200), parameters.StartPoint);
            Assert.Equal(new Point2D(0, 200), parameters.EnteringPoint);
            Assert.True(parameters.StopOnFirstResult);

            // The window then hands the parameters its grid builder: the room gets its cells, the island its obstacle cells.
            parameters.SetGridBuilder(Resolve<ITravelingSalesManGridBuilder>());
            Assert.NotEmpty(parameters.Grid.GetAvailableCells());
            Assert.NotEmpty(parameters.Grid.CellsWithObstacles);
        }
    }
}

/*
 * Builds a preview picture of a room's heating solution. DrawUFHSolution measures the room's
 * axis-aligned extents and sizes the drawing so its longer side follows maxDistance scaled by the
 * free-area ratio. From that it derives a pixel-per-unit factor and a top-left origin that centres
 * the room, gets each layer from the graphics model builder, and passes them all to the renderer.
 * Layers come from AreaGrid2D cells when the experimental flag is set, or otherwise from the older
 * Grid, which also supplies turn points and uncovered cells. The two room-preview methods fill in
 * minimal parameters and reuse this path.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Grid;
using MoreLinq;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Preview.Interfaces;
using UnderfloorHeating.Preview.Models;

namespace UnderfloorHeating.Preview.Services
{
    /// <summary>
    /// Сервис формирования предпросмотра водяного тёплого пола
    /// </summary>
    public class UfhPreviewService : IUfhPreviewService
    {
        private readonly IUfhGraphicsModelBuilder _modelBuilder;
        private readonly IRoomGeometryService _roomGeometryService;
        private readonly IUFHSolutionModelRenderService<SKBitmap> _skbitmapRenderer;
        private readonly IDoublePipeOrderManager _doublePipeOrderManager;
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public UfhPreviewService(
            IUfhGraphicsModelBuilder modelBuilder,
            IRoomGeometryService roomGeometryService,
            IUFHSolutionModelRenderService<SKBitmap> skbitmapRenderer,
            IDoublePipeOrderManager doublePipeOrderManager,
            IPolyline2DOffsetter polyline2DOffsetter)
        {
            _modelBuilder = modelBuilder;
            _roomGeometryService = roomGeometryService;
            _skbitmapRenderer = skbitmapRenderer;
            _doublePipeOrderManager = doublePipeOrderManager;
            _polyline2DOffsetter = polyline2DOffsetter;
        }

        /// <summary>
        /// Binds the generic drawing path to the injected SKBitmap renderer; none of the geometry
        /// depends on the bitmap type.
        /// </summary>
        public SKBitmap DrawUFHSolution(
            BranchAndBoundRouteParameters Parameters, 
            UnderfloorHeatingSolution Result, 
            bool ShowCellTypes, 
            int maxDistance, 
            int offset) 
            => DrawUFHSolution(Parameters, Result, ShowCellTypes, maxDistance, offset, _skbitmapRenderer);

        private TBitmap DrawUFHSolution<TBitmap>(
            BranchAndBoundRouteParameters Parameters,
            UnderfloorHeatingSolution Result, 
            bool ShowCellTypes, 
            int maxDistance, 
            int offset,
            IUFHSolutionModelRenderService<TBitmap> renderer)
        {
            // Minimum corner of the bounding box: the smallest X and the smallest Y, possibly
            // taken from different vertices, with First picking one vertex among ties.
            var startposition = new Point2D(Parameters.Room.Area.Vertices.MinBy(v => v.X).First().X, Parameters.Room.Area.Vertices.MinBy(v => v.Y).First().Y);
            double roomwidth = Parameters.Room.Area.Vertices.MaxBy(v => v.X).First().X - startposition.X;
            double roomheight = Parameters.Room.Area.Vertices.MaxBy(v => v.Y).First().Y - startposition.Y;
            // When this is false, the height is treated as the long side and gets maxDistance, and
            // the width is scaled by the aspect ratio.
            var isWidthBigger = roomwidth.MeaningfullyGreaterThan(roomheight, 1);

            // Capped at 1, so a room whose free area reaches MaxSpaceArea is drawn at full size
            // and smaller rooms shrink proportionally; a negative area counts by its magnitude.
            double areaRatio = Math.Min(
                1,
                Math.Abs(Parameters.TotalRoomFreeAreaM2) / Parameters.UserParameters.MaxSpaceArea);

            // Example: room 6 by 3, maxDistance 400, areaRatio 0.5 gives width round(400*0.95*0.5)=190 and
            // height round(200*0.95*0.5)=95.
            int width = (int)Math.Round((isWidthBigger ? maxDistance : (roomwidth / roomheight) * maxDistance) * 0.95 * areaRatio);
            int height = (int)Math.Round((isWidthBigger ? (roomheight / roomwidth) * maxDistance : maxDistance) * 0.95 * areaRatio);

            // Stays OnSide unless the solution has a non-empty reference path from which the
            // manager resolves the position.
            var returnRoutePosition = ReturnRoutePosition.OnSide;

            if (Result?.ReferencePath?.Any() ==  true)
            {
                returnRoutePosition = _doublePipeOrderManager.ResolveReturnPipePosition(Result.ReferencePath, Parameters);
            }

            // Смещение помещения в видимую часть картинки
            _roomGeometryService.GetBoundingBox(Parameters.Room.Area, false);

            // Example: a 190 by 95 drawing over a bounding box measured 6 by 3 gives min(31.67,
            // 31.67) times 0.9, about 28.5 pixels per room unit.
            var factor = GetFactor(Parameters.Room.Area, width, height);

            // Centres the drawing on the square canvas of side maxDistance plus twice offset,
            // dividing the pixel margin by factor to get room units. Example: maxDistance 400,
            // offset 10, width 190 and factor 28.5 give (420-190)/2 = 115 px, about 4.04 units
            // left of the minimum X. Y moves the other way: height 95 gives 162.5 px, about 5.70
            // units.
            var topLeftPoint = new Point2D(
                (-((maxDistance + 2 * offset - width) / 2.0) / factor) + startposition.X,
                ((maxDistance + 2 * offset - height) / 2.0) / factor + startposition.Y);


            // Получение точек маршрута
            var solutionPoints = Result?.GetSolutionPoints(returnRoutePosition, Parameters.PipeDistance) ?? new List<SolutionPoint>();
            // Null results fall back to empty lists, so the Any checks below need no null tests.
            var route = Result?.GridPath ?? new List<GridCell>();

            // Any layer the chosen branch does not assign reaches the renderer as null, which it
            // tolerates only for the route, turn-point and uncovered-cell layers.
            List<GraphicsShape> roomModel = default;
            List<GraphicsShape> obstacleModel = default;
            List<GraphicsShape> nearWallModels = default;
            List<GraphicsShape> nearExternalWallModels = default;
            List<GraphicsShape> coldAreaModels = default;
            List<GraphicsShape> freeCellModels = default;
            List<GraphicsShape> nearObstacleModels = default;
            List<GraphicsShape> routeModel = default;
            List<GraphicsShape> entryPointModel = default;
            List<GraphicsShape> startPointModel = default;
            List<GraphicsShape> countedTurnPointModels = default;
            List<GraphicsShape> balancedUncoveredCellModels = default;

            // The grid-cell models need both the flag and an AreaGrid2D; otherwise the room
            // polygon, Grid, topLeftPoint and pipe spacing are used.
            if (Parameters.FlagUseExperimentalVersion && Parameters.AreaGrid2D != null)
            {
                // The last argument is the negation of ShowCellTypes, here and in the other
                // branch.
                roomModel = _modelBuilder.GetRoomModel(Parameters.AreaGrid2D, factor, height, !ShowCellTypes);
                obstacleModel = _modelBuilder.GetObstacleCellModel(Parameters.AreaGrid2D, factor, height);
                nearWallModels = _modelBuilder.GetNearWallModels(Parameters.AreaGrid2D, factor, height);
                nearExternalWallModels = _modelBuilder.GetNearExternalWallModels(Parameters.AreaGrid2D, factor, height);
                coldAreaModels = _modelBuilder.GetColdAreaModels(Parameters.AreaGrid2D, factor, height);
                freeCellModels = _modelBuilder.GetFreeCellModels(Parameters.AreaGrid2D, factor, height);
                nearObstacleModels = _modelBuilder.GetNearObstaclesModel(Parameters.AreaGrid2D, factor, height);
                // The route is drawn only when both the grid path and the solution points are
                // non-empty. The fifth argument is true for every routing method except
                // BranchAndBound, and the last is true only for an OnSide return pipe.
                if (route.Any() && solutionPoints.Any())
                {
                    routeModel = _modelBuilder.GetRouteModel(Parameters.AreaGrid2D, route, factor, height, (Parameters.RoutingMethod != RoutingMethod.BranchAndBound),
                        returnRoutePosition == ReturnRoutePosition.OnSide);
                }
                entryPointModel = _modelBuilder.GetPointModel(Parameters.AreaGrid2D.EnteringPointCell, Parameters.AreaGrid2D, factor, height, InternalColor.DarkGreen);
                startPointModel = _modelBuilder.GetPointModel(Parameters.AreaGrid2D.StartPointCell, Parameters.AreaGrid2D, factor, height, InternalColor.Green);
            }
            else
            {
                roomModel = _modelBuilder.GetRoomModel(Parameters.Room, factor, topLeftPoint, height,
                    Parameters.UserParameters.DistanceFromWall, Parameters.ExternalWalls, Parameters.Grid, ShowCellTypes ? false : true);
                // Each call gets its own ToList copy of the obstacle cells, so a builder changing
                // its list cannot affect the next one.
                obstacleModel = _modelBuilder.GetObstacleCellModel(Parameters.Grid.CellsWithObstacles.ToList(), factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                nearWallModels = _modelBuilder.GetNearWallModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                nearExternalWallModels = _modelBuilder.GetNearExternalWallModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                coldAreaModels = _modelBuilder.GetExtendedExternalWallAreaModels(Parameters.Grid.ExtendedExternalWallAreaCells.ToDictionary(i => i.Key, i => i.Value.ToList()),
                    factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                freeCellModels = _modelBuilder.GetEmptyCellModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                // Built from a new empty obstacle list rather than from Parameters.Obstacles.
                nearObstacleModels = _modelBuilder.GetNearObstaclesModel(new List<Obstacle>(), factor, Parameters.PipeDistance, topLeftPoint, height, Parameters.Grid);
                if (solutionPoints.Any())
                {
                    // Unlike the grid branch, the route here depends only on the solution points,
                    // not on GridPath.
                    routeModel = _modelBuilder.GetRouteModel(solutionPoints, factor, topLeftPoint, height, false);
                }
                // Grid cells are converted to absolute room coordinates before drawing; the entry
                // cell is drawn with the return point model.
                entryPointModel = _modelBuilder.GetReturnPointModel(Parameters.Grid.GetAbsolutePoint(Parameters.Grid.EnteringPointCell), factor, Parameters.PipeDistance, topLeftPoint, height);
                startPointModel = _modelBuilder.GetStartPointModel(Parameters.Grid.GetAbsolutePoint(Parameters.Grid.StartPointCell), factor, Parameters.PipeDistance, topLeftPoint, height);

                // Turn points and uncovered rectangles are drawn only for a successful result with
                // a non-empty list; otherwise they stay null and the renderer skips them.
                if (Result?.IsOk == true && Result.PricingResult.CountedTurnPoints?.Any() == true)
                {
                    countedTurnPointModels = _modelBuilder.GetCountedTurnPointModels(Result.PricingResult.CountedTurnPoints, factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                }

                if (Result?.IsOk == true && Result.PricingResult.BalancedUncoveredCellRectangles?.Any() == true)
                {
                    balancedUncoveredCellModels = _modelBuilder.GetBalancedUncoveredCellRectangleModels(
                        Result.PricingResult.BalancedUncoveredCellRectangles, factor, Parameters.PipeDistance, height, Parameters.DistanceFromWall, Parameters.Grid, topLeftPoint);
                }
            }

            // Width and height are both passed as maxDistance, so the bitmap is a square of side
            // maxDistance plus twice offset, which is the canvas topLeftPoint was centred on.
            return renderer.Render(roomModel, obstacleModel, nearWallModels, nearExternalWallModels, coldAreaModels, freeCellModels,
                nearObstacleModels, routeModel, entryPointModel, startPointModel, countedTurnPointModels, balancedUncoveredCellModels, 
                ShowCellTypes, maxDistance, maxDistance, offset);
        }

        private double GetFactor(Polygon2D roomArea, int width, int height)
        {
            // Only the second tuple element is used; its X and Y serve as the horizontal and
            // vertical extents.
            var (_, bbox) = _roomGeometryService.GetBoundingBox(roomArea, true);

            // The smaller ratio wins so the room fits in both directions, and 0.9 leaves a 10
            // percent margin.
            return Math.Min(width / bbox.X, height / bbox.Y) * 0.9;
        }

        /// <summary>
        /// Eлемент предпросмотра комнаты
        /// </summary>
        public SKBitmap GetRoomPreview(AutoRouterRoom room, List<ExternalWall> externalWalls, List<Obstacle> obstacles, int maxDistance, int offset)
        {
            // Only room, external walls and obstacles are set and no result is passed, so no
            // route, turn points or uncovered cells are drawn and the return pipe stays OnSide.
            var parameters = new BranchAndBoundRouteParameters()
            {
                Room = room,
                ExternalWalls = externalWalls,
                Obstacles = obstacles,
            };

            return DrawUFHSolution(parameters, null, false, maxDistance, offset);
        }

        /// <summary>
        /// Eлемент предпросмотра комнаты с маршрутом
        /// </summary>
        public SKBitmap GetRoomPreviewWithRoute(
            AutoRouterRoom room,
            List<ExternalWall> externalWalls,
            List<Point2D> generatedRoute,
            List<Obstacle> obstacles,
            int maxDistance,
            int offset,
            double pipeDistance)
        {
            var parameters = new BranchAndBoundRouteParameters()
            {
                Room = room,
                ExternalWalls = externalWalls,
                Obstacles = obstacles,
                PipeDistance = pipeDistance
            };

            // The supplied route becomes the reference path, so the return-pipe position is
            // resolved from it.
            var solution = new UnderfloorHeatingSolution(_polyline2DOffsetter)
            {
                ReferencePath = generatedRoute
            };

            return DrawUFHSolution(parameters, solution, false, maxDistance, offset);
        }

    }
}

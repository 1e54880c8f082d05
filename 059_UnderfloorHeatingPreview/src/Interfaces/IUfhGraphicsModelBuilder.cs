/*
 * Declares the builder that turns room grids, routes and points into lists of GraphicsShape for
 * drawing with SkiaSharp. Most methods come in two families. One family takes an AreaGrid2D with a
 * scale factor and height. The other takes raw cells, polygons or points together with pipe
 * distance, wall distance, a TravelingSalesManGrid2D and an origin point. DrawGraphicsShapes is
 * the only method here that uses a SkiaSharp type: it paints one shape onto an SKCanvas.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using SkiaSharp;
using System.Collections.Generic;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;

namespace UnderfloorHeating.Preview.Interfaces
{
    public interface IUfhGraphicsModelBuilder
    {
        /// <summary>
        /// AreaGrid2D family: each method takes the grid, a scale factor and a height, and only the
        /// room model adds the showExternalArea switch.
        /// </summary>
        List<GraphicsShape> GetRoomModel(AreaGrid2D areaGrid2D, double factor, double height, bool showExternalArea);
        List<GraphicsShape> GetObstacleCellModel(AreaGrid2D areaGrid2D, double factor, double height);
        List<GraphicsShape> GetFreeCellModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<GraphicsShape> GetNearWallModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<GraphicsShape> GetNearExternalWallModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<GraphicsShape> GetColdAreaModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<GraphicsShape> GetNearObstaclesModel(AreaGrid2D areaGrid2D, double factor, double height);

        /// <summary>
        /// Builds the shapes for a single grid cell in the caller-chosen colour pc.
        /// </summary>
        List<GraphicsShape> GetPointModel(GridCell point, AreaGrid2D areaGrid2D, double factor, double height, InternalColor pc);
        /// <summary>
        /// Room overload for the raw-geometry family: it needs an origin point, wall distance,
        /// external walls and a TravelingSalesManGrid2D, and keeps the showExternalArea switch of
        /// the grid overload.
        /// </summary>
        List<GraphicsShape> GetRoomModel(AutoRouterRoom room, double factor, Point2D originPoint, double height, double distanceFromWall, List<ExternalWall> externalWalls, TravelingSalesManGrid2D grid, bool showExternalArea);
        List<GraphicsShape> GetObstacleCellModel(List<Int2> obstacles, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        /// <summary>
        /// Three route overloads follow. The first takes grid cells with isDoubleType and
        /// supplyIsOnLeft. The second takes Point2D lists with pipe distance, a supply flag and an
        /// optional outside-room flag, and supplyIsOnLeft defaults to true there. The third takes
        /// SolutionPoint lists with only the outside-room flag.
        /// </summary>
        List<GraphicsShape> GetRouteModel(AreaGrid2D areaGrid2D, List<GridCell> route, double factor, double height, bool isDoubleType, bool supplyIsOnLeft);
        List<GraphicsShape> GetRouteModel(List<Point2D> route, double factor, Point2D originPoint, double height, bool isDoubleType, double pipeDistance, bool isSupply, bool isReturnOutsideRoom = false, bool supplyIsOnLeft = true);
        List<GraphicsShape> GetRouteModel(List<SolutionPoint> route, double factor, Point2D originPoint, double height, bool isReturnOutsideRoom = false);
        /// <summary>
        /// Start and return points are single Point2D values, scaled with the same factor, pipe
        /// distance, origin and height.
        /// </summary>
        List<GraphicsShape> GetStartPointModel(Point2D startPoint, double factor, double pipeDistance, Point2D originPoint, double height);
        List<GraphicsShape> GetReturnPointModel(Point2D returnPoint, double factor, double pipeDistance, Point2D originPoint, double height);
        List<GraphicsShape> GetCountedTurnPointModels(List<Point2D> turnPoints, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        List<GraphicsShape> GetBalancedUncoveredCellRectangleModels(List<Polygon2D> balancedUncoveredCellRectangles, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        List<GraphicsShape> GetNearWallModels(List<Int2> obstacles, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        List<GraphicsShape> GetNearExternalWallModels(List<Int2> obstacles, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        /// <summary>
        /// Takes cells grouped under integer keys rather than one flat list.
        /// </summary>
        List<GraphicsShape> GetExtendedExternalWallAreaModels(Dictionary<int, List<Int2>> levelCells, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        List<GraphicsShape> GetEmptyCellModels(List<Int2> obstacles, double factor, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        /// <summary>
        /// Unlike the other raw-geometry margin methods, this one takes Obstacle objects and no
        /// wall distance.
        /// </summary>
        List<GraphicsShape> GetNearObstaclesModel(List<Obstacle> obstacles, double factor, double pipeDistance, Point2D originPoint, double height, TravelingSalesManGrid2D grid);
        /// <summary>
        /// Paints one shape onto the given canvas and returns an SKCanvas rather than nothing.
        /// </summary>
        SKCanvas DrawGraphicsShapes(GraphicsShape _shape, SKCanvas g);
    }
}

/*
 * Declares a counterpart of the GraphicsShape builder that returns WPF Shape objects instead of
 * GraphicsShape. It mirrors the same two families: AreaGrid2D-based methods, and raw-geometry
 * methods using a TravelingSalesManGrid2D and an origin point. Many raw-geometry methods here also
 * take a WPF Canvas. Entering-point methods stand where the other builder has a return-point
 * method, and an obstacle model built from Obstacle objects exists only in this interface.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;

namespace UnderfloorHeating.Preview.Interfaces
{
    public interface IUfhWindowsFormModelBuilder
    {
        /// <summary>
        /// AreaGrid2D family, matching the other builder, plus an entering-point model built from
        /// the grid alone.
        /// </summary>
        List<Shape> GetRoomModel(AreaGrid2D areaGrid2D, double factor, double height, bool showExternalArea);
        List<Shape> GetObstacleCellModel(AreaGrid2D areaGrid2D, double factor, double height);
        List<Shape> GetFreeCellModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<Shape> GetNearWallModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<Shape> GetNearExternalWallModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<Shape> GetColdAreaModels(AreaGrid2D areaGrid2D, double factor, double height);
        List<Shape> GetNearObstaclesModel(AreaGrid2D areaGrid2D, double factor, double height);
        /// <summary>
        /// Unlike the Point2D overload further down, this takes no point, only the grid, factor and
        /// height.
        /// </summary>
        List<Shape> GetEnteringPointModel(AreaGrid2D areaGrid2D, double factor, double height);

        List<Shape> GetRouteModel(AreaGrid2D areaGrid2D, List<GridCell> route, double factor, double height, bool isDoubleType, bool supplyIsOnLeft);

        /// <summary>
        /// Obstacle cells are given by Int2 indices, and the Canvas is passed in. Offset defaults
        /// to 0; the near-wall method is the only other one with an optional offset.
        /// </summary>
        List<Shape> GetObstacleCellModel(
                    List<Int2> obstacles,
                    double factor,
                    Canvas canvas,
                    double pipeDistance,
                    double height,
                    double distanceFromWall,
                    TravelingSalesManGrid2D grid,
                    Point2D originPoint,
                    double offset = 0);

        List<Shape> GetRoomModel(AutoRouterRoom room, double factor, Point2D originPoint, double height, double distanceFromWall, List<ExternalWall> externalWalls, TravelingSalesManGrid2D grid, bool showExternalArea);

        /// <summary>
        /// Obstacles come as Obstacle objects rather than cell indices, with a Canvas but no wall
        /// distance.
        /// </summary>
        List<Shape> GetObstaclesModel(List<Obstacle> obstacles, double factor, Canvas canvas, double pipeDistance, Point2D originPoint, double height, TravelingSalesManGrid2D grid);

        /// <summary>
        /// The route overloads mirror the GraphicsShape builder. SolutionPoint lists take only the
        /// outside-room flag. Point2D routes add the double-type, pipe distance, supply and side
        /// flags, with supplyIsOnLeft defaulting to true.
        /// </summary>
        List<Shape> GetRouteModel(List<SolutionPoint> route, double factor, Point2D originPoint, double height, bool isReturnOutsideRoom = false);

        List<Shape> GetRouteModel(List<Point2D> route, double factor, Point2D originPoint, double height, bool isDoubleType, double pipeDistance, bool isSupply, bool isReturnOutsideRoom = false, bool supplyIsOnLeft = true);

        List<Shape> GetStartPointModel(Point2D startPoint, double factor, double pipeDistance, Point2D originPoint, double height);

        /// <summary>
        /// Takes a Point2D named returnPoint with the same parameters as the start point.
        /// </summary>
        List<Shape> GetEnteringPointModel(Point2D returnPoint, double factor, double pipeDistance, Point2D originPoint, double height);

        List<Shape> GetNearWallModels(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint, double offset = 0);

        List<Shape> GetNearObstaclesModel(List<Obstacle> obstacles, double factor, Canvas canvas, double pipeDistance, Point2D originPoint, double height, TravelingSalesManGrid2D grid);

        /// <summary>
        /// Same inputs as the near-wall method but without the optional offset.
        /// </summary>
        List<Shape> GetNearExternalWallModels(
                    List<Int2> obstacles,
                    double factor,
                    Canvas canvas,
                    double pipeDistance,
                    double height,
                    double distanceFromWall,
                    TravelingSalesManGrid2D grid,
                    Point2D originPoint);

        /// <summary>
        /// Cells are keyed by an int, with one list of Int2 per key.
        /// </summary>
        List<Shape> GetExtendedExternalWallAreaModels(
                    Dictionary<int, List<Int2>> levelCells,
                    double factor,
                    Canvas canvas,
                    double pipeDistance,
                    double height,
                    double distanceFromWall,
                    TravelingSalesManGrid2D grid,
                    Point2D originPoint);

        /// <summary>
        /// Same parameters as the obstacle-cell method, minus the optional offset.
        /// </summary>
        List<Shape> GetEmptyCellModels(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint);
        List<Shape> GetCountedTurnPointModels(
                    List<Point2D> turnPoints,
                    double factor,
                    Canvas canvas,
                    double pipeDistance,
                    double height,
                    double distanceFromWall,
                    TravelingSalesManGrid2D grid,
                    Point2D originPoint);

        /// <summary>
        /// Rectangles arrive as Polygon2D values rather than as cell indices.
        /// </summary>
        List<Shape> GetBalancedUncoveredCellRectangleModels(
            List<Polygon2D> balancedUncoveredCellRectangles,
            double factor,
            Canvas canvas,
            double pipeDistance,
            double height,
            double distanceFromWall,
            TravelingSalesManGrid2D grid,
            Point2D originPoint);
    }
}

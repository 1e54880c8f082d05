/*
 * Builds a fixed demo routing setup and packs it into one BranchAndBoundRouteParameters. The setup
 * is a 20 by 40 cell room outline with a bump on one side, a solid block of obstacle cells, a grid
 * over that area and a start point at a corner of the outline. Coordinates are written in cell
 * units and multiplied by the 300 pipe distance before use. Each call builds and returns new
 * objects.
 */
namespace UfhRoute2DViewer.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Extensions;
    using SyveRia.Models;
    using SyveRia.Models.Geometry;
    using SyveRia.Models.Grid;
    using UnderfloorHeating.BL.Models;
    using UnderfloorHeating.Common.Models;
    using MoreLinq;

    public static class DefaultDemoParameters
    {
        public static BranchAndBoundRouteParameters Parameters()
        {
            // The pipe spacing doubles as the grid cell size, and every cell coordinate below is
            // multiplied by it.
            var pipeDistance = 300;
            var areaWidth = 20;
            var areaHeight = 40;

            // Outline corners in cell units. The main body is 15 cells wide, and a 4-cell bump out
            // to column 19 spans rows 5 to 20; for example (areaWidth - 5, 0) = (15, 0) becomes
            // (4500, 0).
            var areaPoints = new List<Int2>()
            {
                (0, 0),
                (areaWidth - 5, 0),
                (areaWidth - 5, 5),
                (areaWidth - 1, 5),
                (areaWidth - 1, 20),
                (areaWidth - 5, 20),
                (areaWidth - 5, areaHeight - 1),
                (0, areaHeight - 1),
            }.Select(pt => new Int2(pt.X * pipeDistance, pt.Y * pipeDistance)).ToList();


            var noUfhArea = new List<Int2>();

            // A solid 5 by 8 block of 40 cells, columns 5 to 9 and rows 10 to 17, scaled like the
            // outline, so (5, 10) becomes (1500, 3000). The query is lazy and only runs when it is
            // concatenated and listed below.
            var obstacles = new List<Int2>()
                            {
                                (5, 10),
                                (6, 10),
                                (7, 10),
                                (8, 10),
                                (9, 10),
                                (5, 11),
                                (6, 11),
                                (7, 11),
                                (8, 11),
                                (9, 11),
                                (5, 12),
                                (6, 12),
                                (7, 12),
                                (8, 12),
                                (9, 12),
                                (5, 13),
                                (6, 13),
                                (7, 13),
                                (8, 13),
                                (9, 13),
                                (5, 14),
                                (6, 14),
                                (7, 14),
                                (8, 14),
                                (9, 14),
                                (5, 15),
                                (6, 15),
                                (7, 15),
                                (8, 15),
                                (9, 15),
                                (5, 16),
                                (6, 16),
                                (7, 16),
                                (8, 16),
                                (9, 16),
                                (5, 17),
                                (6, 17),
                                (7, 17),
                                (8, 17),
                                (9, 17),
                            }.Select(o => new Int2(o.X * pipeDistance, o.Y * pipeDistance));

            // The no-heating list is empty, so this holds just the 40 scaled obstacle points.
            var obstacle_coords = noUfhArea.Concat(obstacles).ToList();

            // Two cells at the bottom edge where the outline steps in, (15, 0) and (15, 1), become
            // (4500, 0) and (4500, 300); only the first is used, as the start point.
            var pipeStart = new List<Int2>()
            {
                (areaWidth - 5, 0 ),
                (areaWidth - 5, 1)
            }.Select(pt => new Int2(pt.X * pipeDistance, pt.Y * pipeDistance)).ToList();


            // The grid size is given in cells, while the obstacle set holds the scaled
            // coordinates; the remaining collections are passed empty or null.
            var grid = new TravelingSalesManGrid2D(
                new List<LineSegment2D>(),                      //List<LineSegment2D> edges
                areaWidth,                                      //int UfhGridWidth, 
                areaHeight,                                     //int UfhGridHeight,
                new HashSet<Int2>(obstacle_coords),             //HashSet<Int2> TotalObstacles,
                null,                       //HashSet<Int2> AvailableCells,
                (0, 0),                                         //Int2 roomMinPoint,
                (0, 0),                                         //Int2 roomMaxPoint
                roomMinCoords: new Point2D(50, 50),             //Point2D roomMinCoords, 
                roomMaxCoords: new Point2D(50, 50),             //Point2D roomMaxCoords, 
                cellSize: pipeDistance,                         //double cellSize,
                obstacleCells: new HashSet<Int2>(),             //HashSet<Int2> obstacleCells,
                avoidCells: new HashSet<Int2>(),                //HashSet<Int2> avoidCells, 
                travelCost: new Dictionary<Int2, double>(),     //Dictionary<Int2, double> travelCost, 
                allAvailableCells: new HashSet<Int2>(),         //HashSet<Int2> allAvailableCells, 
                areaCoordinates: new Dictionary<Int2, List<Int2>>(), //Dictionary<Int2, List<Int2>> areaCoordinates, 
                toUfhNeighboursMap: new Dictionary<Int2, List<Int2>>(), //Dictionary<Int2, List<Int2>> toUfhNeighboursMap, 
                nearWallCoordinates: null,              //HashSet<Int2> nearWallCoordinates
                wallTilesOffset: 0);          //int wallTilesOffset

            // Cells the grid reports as available with no filter; each is tested against the
            // outline edges below.
            var areaWithoutObstacles = grid.GetAvailableCells(null);


            var polygon = new Polygon2D(areaPoints.Select(p => new Point2D(p.X * pipeDistance, p.Y * pipeDistance)));
            var nearWallCoordinates = new HashSet<Int2>();

            // A cell counts as near a wall when its point lies within 0.1 of some edge, so in
            // practice on it. The hash set keeps a single entry when a cell touches two edges, as
            // at a corner.
            polygon.Edges.ForEach(edge =>
            {
                areaWithoutObstacles.ForEach(cell =>
                {
                    var cellPoint = new Point2D(cell.X, cell.Y);
                    if (
                        edge.ClosestPointTo(cellPoint).DistanceTo(cellPoint)
                            <
                        0.1)
                    {
                        nearWallCoordinates.Add(cell);
                    }
                });
            });

            // The room outline reuses the once-scaled corner points, converted to doubles.
            var room = new AutoRouterRoom()
            {
                AreaPoints = areaPoints
                                   .Select(l => new Point2<double>(l.X, l.Y))
                                   .ToArray(),
                Name = "123",
                Cost = 10
            };

            // The start point is the first pipe start, (4500, 0), a corner of the outline. The
            // obstacle list stays empty, while the blocked cells are carried only by the grid's
            // obstacle set.
            var parameters = new BranchAndBoundRouteParameters
            {
                DistanceFromWall = 50,
                LeftTurnCost = 0,
                RightTurnCost = 0,
                MaxEmptyAreaPercentage = 0,
                MaxTimeMs = 1000,
                Obstacles = new List<Obstacle>(),
                Room = room,
                PipeDistance = pipeDistance,
                StartPoint = new Point2D(
                    pipeStart.First().X,
                    pipeStart.First().Y),
                StopOnFirstResult = true,
                Grid = grid
            };

            return parameters;
        }
    }
}

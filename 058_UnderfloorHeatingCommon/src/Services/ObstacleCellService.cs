/*
 * Finds the grid cells covered by obstacles. Each cell gets a square box one pipe distance wide,
 * centred on its cell point, and the box is tested against all obstacles by a polygon checker
 * built from the injected factory. A cell not in outsideCells is recorded when at least one
 * obstacle matches. The entry carries the first match's positioning type and a flag that is set
 * only when every match is a CKTForbiddenZone.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class ObstacleCellService : IObstacleCellService
    {
        /// <summary>
        /// The factory is kept so that each call builds its own polygon checker.
        /// </summary>
        private readonly IObstacleCheckerFactory _obstacleCheckerFactory;

        public ObstacleCellService(IObstacleCheckerFactory obstacleCheckerFactory)
        {
            _obstacleCheckerFactory = obstacleCheckerFactory;
        }

        public List<(Int2 cell, bool isDiagonal, ObstaclePositioningType obstacleType)> GetObstacleCells(RoomDimensionData roomDimensionData, double pipeDistance,
            HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells, HashSet<Int2> wallCells,  List<Obstacle> obstacles)
        {
            var cells = new List<(Int2 cell, bool isDiagonal, ObstaclePositioningType obstacleType)>();
            IObstacleChecker obstacleChecker = _obstacleCheckerFactory.CreateChecker(ObstacleCheckerType.Polygon);
            for (int x = 0; x < roomDimensionData.Width; x++)
            {
                for (int y = 0; y < roomDimensionData.Height; y++)
                {
                    var cell = (x, y);
                    var isOutsideCell = outsideCells.Contains(cell);
                    var cellPt = roomDimensionData.GetCellPtAt(x, y, pipeDistance);
                    // With a pipeDistance of 100 the box spans 50 units on each side of the cell
                    // point, both horizontally and vertically.
                    var cellBox = new Polygon2D(new Point2D[]
                    {
                        new Point2D(cellPt.X - pipeDistance/2, cellPt.Y - pipeDistance/2),
                        new Point2D(cellPt.X + pipeDistance/2, cellPt.Y - pipeDistance/2),
                        new Point2D(cellPt.X + pipeDistance/2, cellPt.Y + pipeDistance/2),
                        new Point2D(cellPt.X - pipeDistance/2, cellPt.Y + pipeDistance/2)
                    });

                    // The two bounds are the widest doubles possible, so the checker gets no
                    // narrowing range for that test.
                    var matchingObstacles = obstacleChecker.GetMatchingObstacles(cellBox, cellPt, double.MinValue, double.MaxValue, obstacles);

                    if (!isOutsideCell && matchingObstacles.Any())
                    {
                        // When several obstacles overlap one cell, the checker's first result
                        // alone decides the positioning type.
                        var positioningType = matchingObstacles.First().PositioningType;

                        cells.Add((
                            cell,
                            matchingObstacles.All(o => o.Type == ObstacleType.CKTForbiddenZone), // Is Diagonal Cell
                            positioningType // Obstacle position - center/edge/encroachment
                        ));
                    }
                }
            }
            return cells;
        }
    }
}

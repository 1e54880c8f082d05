/*
 * Finds the grid cells of a room that lie along external walls. GetExternalWallCells projects each
 * wall's inner line onto nearly parallel room edges near the wall's midpoint. It then scans every
 * grid cell and flags an inside cell if a thin band around a projected segment touches its box,
 * touches the box of an adjacent outside cell, or if the cell lies within one pipe distance of a
 * wall corner. The corners come from GetExternalWallCorners, which intersects the inner lines of
 * walls that come within 100 units of each other. GetExternalWallCornerCells snaps each wall's end
 * points to the nearest external wall cells found earlier.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class ExternalWallCellService : IExternalWallCellService
    {
        public HashSet<Int2> GetExternalWallCells(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, List<ExternalWall> externalWalls)
        {
            var finalCells = new HashSet<Int2>();
            // A null list is treated as empty, and then no cell can qualify, so the result is
            // empty.
            externalWalls = externalWalls ?? new List<ExternalWall>();
            // Project external walls onto the room grid lines
            var extWallLinesProjectedToRoomLine = externalWalls
                .SelectMany(extWall =>
                {
                    var extWallLineSegment = new LineSegment2D(extWall.InnerLine.StartPoint, extWall.InnerLine.EndPoint);
                    var extWallMidPoint = Point2D.MidPoint(extWall.InnerLine.StartPoint, extWall.InnerLine.EndPoint);
                    // A room edge is kept only if it is within 5 degrees of parallel to the wall
                    // and its closest point to the wall midpoint is within
                    // MaxCellPtDistanceToWall. One wall can match several edges and so yield
                    // several projected segments.
                    var roomLines = roomDimensionData.RoomArea.Edges
                        .Where(roomLine => roomLine.IsParallelTo(extWallLineSegment, Angle.FromDegrees(5)) && roomLine.ClosestPointTo(extWallMidPoint).DistanceTo(extWallMidPoint)
                        .MeaningfullyLessThanOrEqual(roomDimensionData.MaxCellPtDistanceToWall))
                        .ToList();
                    return roomLines.Select(roomLine =>
                    {
                        Line2D roomLine2d = new Line2D(roomLine.StartPoint, roomLine.EndPoint);
                        // Passing true clamps each projected end to the room edge. For example, a
                        // wall running from x=-50 to x=300 along an edge from 0 to 200 becomes the
                        // segment from 0 to 200.
                        var newStartPt = roomLine2d.ClosestPointTo(extWallLineSegment.StartPoint, true);
                        var newEndPt = roomLine2d.ClosestPointTo(extWallLineSegment.EndPoint, true);
                        return (newStartPt, newEndPt);
                    })
                    .Where(i => i.newStartPt.DistanceTo(i.newEndPt).MeaningfullyGreaterThan(0))
                    .Select(i => new LineSegment2D(i.newStartPt, i.newEndPt))
                    .ToList();
                }).ToList();

            var corners = GetExternalWallCorners(externalWalls); // Lets try to add cell in external wall corners
            for (int x = 0; x < roomDimensionData.Width; x++)
            {
                for (int y = 0; y < roomDimensionData.Height; y++)
                {
                    var cell = (x, y);
                    var isOutsideCell = outsideCells.Contains(cell);
                    var cellBox = roomDimensionData.GetCellBox(x, y, pipeDistance);
                    // Outside cells are never flagged, even if a band crosses them.
                    var addCellAsExternalCell = !isOutsideCell && ExternalWallIntersectsWithCell(cellBox, extWallLinesProjectedToRoomLine) ;

                    // Adding a cell near wall as an external cell, if external wall intersecting only refelction cells 
                    if (!isOutsideCell && !addCellAsExternalCell)
                    {
                        // Neighbour indices may fall off the grid; only those present in
                        // outsideCells are tested.
                        var neighborCells = new List<Int2>() { (x - 1, y), (x + 1, y), (x, y - 1), (x, y + 1) };
                        addCellAsExternalCell = neighborCells
                                .Where(nextCell => outsideCells.Contains(nextCell))
                                .Any(nextCell => ExternalWallIntersectsWithCell(roomDimensionData.GetCellBox(nextCell.X, nextCell.Y, pipeDistance), extWallLinesProjectedToRoomLine));

                        if (!addCellAsExternalCell)
                        {
                            var cellPt = roomDimensionData.GetCellPtAt(x, y, pipeDistance);
                            // The comparison is strict, so a corner exactly one pipe distance away
                            // does not flag the cell.
                            if (corners.Any(cornerPt => cornerPt.DistanceTo(cellPt) < pipeDistance))
                                addCellAsExternalCell = true;
                        }
                    }

                    if (addCellAsExternalCell)
                        finalCells.Add(cell);
                }
            }
            return finalCells;
        }

        /// <summary>
        /// The wall list and the flattened cell sets must both be non-empty, otherwise an empty
        /// list comes back. The result follows wall order, start cell before end cell.
        /// </summary>
        public List<Int2> GetExternalWallCornerCells(List<ExternalWall> externalWalls, List<HashSet<Int2>> externalWallCells, TravelingSalesManGrid2D gridObj)
        {
            var cells = new List<Int2>();
            if (externalWalls.Count == 0)
                return cells;

            var allExternalWallCells = externalWallCells.SelectMany(x => x).ToList();
            if (allExternalWallCells.Count == 0)
                return cells;

            foreach (var extWall in externalWalls)
            {
                var _sPointCell = gridObj.GetGridPointFromAbsolute(extWall.InnerLine.StartPoint);
                // The nearest external wall cell to the wall's start point in grid coordinates is
                // chosen. Ties go to the earlier cell in the flattened order.
                var startPointCell = allExternalWallCells.OrderBy(_elem => _sPointCell.DistanceTo(_elem)).FirstOrDefault();
                // Walls that share an end point map to the same cell, and the cell is kept only
                // once.
                if (startPointCell != null && !cells.Contains(startPointCell))
                    cells.Add(startPointCell);

                // The end point is shifted by the same offset that moved the start point onto its
                // chosen cell, so the end search starts from a position consistent with the
                // snapped start.
                var _ePointCell = gridObj.GetGridPointFromAbsolute(extWall.InnerLine.EndPoint) + (startPointCell - _sPointCell);
                var endPointCell = allExternalWallCells.OrderBy(_elem => _ePointCell.DistanceTo(_elem)).FirstOrDefault();
                if (endPointCell != null && !cells.Contains(endPointCell))
                    cells.Add(endPointCell);
            }
            return cells;
        }

        /// <summary>
        /// Each pair of walls is checked in both orders. Distinct applies per wall only, so a
        /// corner shared by two walls appears once for each of them.
        /// </summary>
        public List<Point2D> GetExternalWallCorners(List<ExternalWall> externalWalls)
        {
            return externalWalls.SelectMany(wall => externalWalls.Where(wOther =>
            {
                // Ids are compared case-insensitively so that a wall is never paired with itself.
                if (string.Equals(wall.Id, wOther.Id, StringComparison.OrdinalIgnoreCase))
                    return false;

                var distFromSPt = wall.InnerLine.ClosestPointTo(wOther.InnerLine.StartPoint, true).DistanceTo(wOther.InnerLine.StartPoint);
                var distFromEPt = wall.InnerLine.ClosestPointTo(wOther.InnerLine.EndPoint, true).DistanceTo(wOther.InnerLine.EndPoint);
                return distFromSPt < 100 || distFromEPt < 100; // considering they intersect at the end-points
            })
            .Select(wOther => wall.InnerLine.IntersectWith(wOther.InnerLine))
                        .Where(pt => pt.HasValue)
                        .Select(pt => pt.Value)
                        .Distinct())
                        .ToList();
        }

        /// <summary>
        /// A cell counts as hit when any projected segment, widened into a polygon by
        /// GetPipeSegmentAsPolygon, overlaps its box.
        /// </summary>
        private bool ExternalWallIntersectsWithCell(Polygon2D cellBox, List<LineSegment2D> externalWallsProjectedOnRoomLines)
        {
            return externalWallsProjectedOnRoomLines.Any(wall =>
            {
                var wallPolygon = GeometryHelpers.GetPipeSegmentAsPolygon(
                    new Point3D(wall.StartPoint.X, wall.StartPoint.Y, 0),
                    new Point3D(wall.EndPoint.X, wall.EndPoint.Y, 0), 20, 1).Item1;
                return GeometryHelpers.PolygonsIntersect(cellBox, wallPolygon);
            });
        }
    }
}

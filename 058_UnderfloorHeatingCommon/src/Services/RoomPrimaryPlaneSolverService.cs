/*
 * Derives up to two axis-aligned vertical boundary planes for a room at z = 0. The longest
 * exterior wall facing each axis is tried first. The room outline's edges are used when walls give
 * fewer than two planes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Extensions.MathNet;
using SyveRia.Models;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
    public class RoomPrimaryPlaneSolverService : IRoomPrimaryPlaneSolverService
    {
        public List<Plane> GetRoomPrimaryBoundaryPlanes(AutoRouterRoom room, List<ExternalWall> externalWalls)
        {
            var planes = new List<Plane>();

            // A null or empty wall list skips straight to the edge-based fallback.
            if (externalWalls != null && externalWalls.Any())
            {
                // calculate boundaries of room

                var orthogonalWalls = externalWalls.Where(wall => wall.Normal.IsParallelTo(Vector2D.XAxis, Angle.FromDegrees(2)) ||
                                                                   wall.Normal.IsParallelTo(Vector2D.YAxis, Angle.FromDegrees(2))).GroupBy(wall => wall.Normal.IsParallelTo(Vector2D.XAxis, Angle.FromDegrees(2))).Select(wg => wg.OrderByDescending(w => w.InnerLine.Length).First());

                // Grouping by "normal parallel to X" gives at most two groups, so this adds at
                // most one wall plane per axis, each anchored at its inner line start.
                planes.AddRange(orthogonalWalls.Select(w =>
                    new Plane(w.InnerLine.StartPoint.ToPoint3D(0), new Vector3D(w.Normal.X, w.Normal.Y, 0).Normalize())));
            }

            if (planes.Count < 2)
            {
                // If the orthogonal ExternalWalls do not provide normals for the X and Y axes, attempt to establish boundary, using edges of space

                var xSeg = new LineSegment2D(new Point2D(0, 0), new Point2D(0, 1));
                var ySeg = new LineSegment2D(new Point2D(0, 0), new Point2D(1, 0));

                // Edges perpendicular to an existing plane's normal run along an axis that is
                // already covered, so they are dropped. The rest are grouped by whether they run
                // along xSeg.
                var externalSpaceEdges = room.Area.Edges.Where(edge => !planes.Any(p => p.Normal.IsPerpendicularTo(edge.Direction.ToVector3D(0), 0.0123)) &&
                    (edge.IsParallelTo(xSeg, Angle.FromDegrees(2)) || edge.IsParallelTo(ySeg, Angle.FromDegrees(2)))).GroupBy(edge => edge.IsParallelTo(xSeg, Angle.FromDegrees(2))).Select(eg =>
                    new { LongestEdge = eg.OrderByDescending(e => e.Length).First(), ShortestEdge = eg.OrderBy(e => e.Length).First(), EdgeCount = eg.Count() });

                // A group is kept if it has one edge, or if its longest and shortest edges differ
                // by more than 10. The normal is Z × direction, so an edge along (1,0) gives
                // normal (0,1,0).
                planes.AddRange(externalSpaceEdges.Where(e => e.EdgeCount < 2 ? true : e.LongestEdge.Length - e.ShortestEdge.Length > 10).Select(e => new Plane(e.LongestEdge.StartPoint.ToPoint3D(0), UnitVector3D.ZAxis.CrossProduct(e.LongestEdge.Direction.ToUnitVector3D()))));
            }

            // May return fewer than two planes, or none.
            return planes;
        }
    }
}

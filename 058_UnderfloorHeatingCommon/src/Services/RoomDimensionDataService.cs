/*
 * Computes one room's grid layout: the cell counts, cell (0,0) in box-relative and room
 * coordinates, the shrunk area pipes may use, and the start and entering points moved into the
 * box-relative frame. The grid origin starts at the wall distance and is nudged per primary
 * boundary plane so the cell lattice lines up with that plane. Two Clipper offsets produce the
 * inner area used for cell inclusion and a room area shrunk by the plain wall distance.
 */
using ClipperLib;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class RoomDimensionDataService : IRoomDimensionDataService
    {
        private readonly IRoomGeometryService _roomGeometryService;
        private readonly IRoomPrimaryPlaneSolverService _roomPrimaryPlaneSolverService;

        public RoomDimensionDataService(
            IRoomGeometryService roomGeometryService,
            IRoomPrimaryPlaneSolverService roomPrimaryPlaneSolverService)
        {
            _roomGeometryService = roomGeometryService;
            _roomPrimaryPlaneSolverService = roomPrimaryPlaneSolverService;
        }

        public RoomDimensionData GetRoomDimensions(AutoRouterRoom room, List<ExternalWall> externalWalls, double distanceFromWall, double pipeDistance, Point2D startPoint, Point2D enteringPoint, bool isDoubleRow)
        {
            var normalizedBoundingBox = _roomGeometryService.GetBoundingBox(room.Area, closestToZero: true);
            var bBox = _roomGeometryService.GetBoundingBox(room.Area);
            // Vertices are shifted so the bounding-box minimum becomes the origin, then rounded to
            // integers because Clipper works on integer points.
            var clipperPts = room.Area.Vertices
                .Select(pt => new Point2D(pt.X - bBox.Min.X, pt.Y - bBox.Min.Y))
                .Select(pt => new IntPoint((int)Math.Round(pt.X), (int)Math.Round(pt.Y)))
                .ToList();

            var halfDist = pipeDistance / 2;
            double distanceFromWallOffset = distanceFromWall;
            if (isDoubleRow)
            {
                // Double rows move the grid a further quarter spacing from the walls, e.g. 50 +
                // 200 / 4 = 100.
                distanceFromWallOffset += pipeDistance / 4;
            }

            var gridShift = new Point2D(distanceFromWallOffset, distanceFromWallOffset);

            var primaryBoundaryPlanes = _roomPrimaryPlaneSolverService.GetRoomPrimaryBoundaryPlanes(room, externalWalls);

            primaryBoundaryPlanes
                .ForEach(plane =>
                {
                    var dist = plane.AbsoluteDistanceTo(bBox.Min.ToPoint3D());
                    if (dist > pipeDistance)
                    {
                        var isXPlane = plane.Normal.IsParallelTo(UnitVector3D.XAxis, Angle.FromDegrees(2));
                        // The remainder becomes the nearest signed correction. With spacing 200, a
                        // distance of 1050 leaves 50, which is under half and stays +50. A
                        // distance of 1170 leaves 170, which becomes -(200 - 170) = -30.
                        var distFromDist1 = dist % pipeDistance;
                        distFromDist1 = distFromDist1 < halfDist ? distFromDist1 : (pipeDistance - distFromDist1) * -1;
                        if (isXPlane)
                        {
                            // The X shift is made non-positive before the correction is added,
                            // e.g. 100 with +50 gives -50. Planes whose normal is not within 2
                            // degrees of the X axis adjust Y instead.
                            var xCorr = gridShift.X > 0 ? gridShift.X * -1 : gridShift.X;
                            gridShift = new Point2D(xCorr + distFromDist1, gridShift.Y);
                        }
                        else
                        {
                            var yCorr = gridShift.Y > 0 ? gridShift.Y * -1 : gridShift.Y;
                            gridShift = new Point2D(gridShift.X, yCorr + distFromDist1);
                        }
                    }
                });

            // Cells per axis cover the box extent plus one, rounded up: an extent of 1050 with
            // spacing 200 gives Ceiling(6.25) = 7.
            var w = (int)Math.Ceiling((normalizedBoundingBox.Item2.X / pipeDistance) + 1);
            var h = (int)Math.Ceiling((normalizedBoundingBox.Item2.Y / pipeDistance) + 1);

            var zeroCellPt = new Point2D(normalizedBoundingBox.Min.X + gridShift.X, normalizedBoundingBox.Min.Y + gridShift.Y);
            var zeroCellPtBBoxAdjusted = new Point2D(zeroCellPt.X + bBox.Min.X, zeroCellPt.Y + bBox.Min.Y);

            var startPtNormalized = new Point2D(startPoint.X - bBox.Min.X, startPoint.Y - bBox.Min.Y);
            var enteringPtNormalized = new Point2D(enteringPoint.X - bBox.Min.X, enteringPoint.Y - bBox.Min.Y);

            var tolerance = 5f;
            // The outline is offset by the negative wall offset plus a 5-unit tolerance, e.g. -100
            // + 5 = -95. Only the first resulting polygon is kept; none means the distance
            // consumed the room, so an exception is thrown.
            var offsetPolygon = Clipper.OffsetPolygons(new List<List<IntPoint>> { clipperPts }, -distanceFromWallOffset + tolerance, JoinType.jtMiter).FirstOrDefault();
            var innerArea = offsetPolygon?.ToList();

            if (innerArea is null)
            {
                throw new InvalidGridException("Too long distance from wall!");
            }
            var polyLine = new Polygon2D(innerArea.Select(pt => new Point2D(pt.X, pt.Y)).ToList());

            // With spacing 200 and a largest absolute shift of 50, this gives 200 + 50 + 1 = 251.
            var maxCellDistanceToExtWall = pipeDistance + Math.Max(Math.Abs(gridShift.X), Math.Abs(gridShift.Y)) + 1;

            var normalizedRoomPts = clipperPts;
            var normalizedRoomPolyline = new Polygon2D(normalizedRoomPts.Select(pt => new Point2D(pt.X, pt.Y))).ToPolyLine2D();

            // This offset uses room coordinates truncated rather than rounded, and only the plain
            // wall distance. The first point is appended to close the ring, and if Clipper returns
            // nothing the unshrunk room area is kept.
            var roomOffsetPolygon = Clipper.OffsetPolygons(new List<List<IntPoint>> { room.Area.Vertices.Select(pt => new IntPoint((int)pt.X, (int)pt.Y)).ToList() }, -distanceFromWall).FirstOrDefault();
            var roomArea = roomOffsetPolygon?.ToList();
            roomArea?.Add(roomArea.First());
            var innerRoomPolyline = room.Area;
            if (roomArea != null)
            {
                innerRoomPolyline = new Polygon2D(roomArea.Select(p => new Point2D(p.X, p.Y)).ToArray());
            }

            return new RoomDimensionData
            {
                BoundingBox = bBox,
                BoundingBoxNormalized = normalizedBoundingBox,
                Height = h,
                Width = w,
                NormalizedRoomPts = normalizedRoomPts,
                ZeroCellCenterNormalized = zeroCellPt,
                ZeroCellCenterPt = zeroCellPtBBoxAdjusted,
                InnerAreaPts = innerArea,
                NormalizedStartPt = startPtNormalized,
                NormalizedEnteringPt = enteringPtNormalized,
                InsidePolygon = polyLine,
                MaxCellPtDistanceToWall = maxCellDistanceToExtWall,
                NormalizedRoomPolyline = normalizedRoomPolyline,
                RoomArea = innerRoomPolyline
            };
        }
    }
}

/*
 * Static geometry helpers for pipe routing. They test whether room lines cross a grid cell
 * polygon, measure vector angles in degrees, find nearest points, and map external walls to
 * indices of room polygon points. The methods are independent and share only the wall width
 * constant used when room lines are widened into polygons.
 */
namespace UnderfloorHeating.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Enums;
    using SyveRia.Extensions;
    using SyveRia.Models;
    using SyveRia.Models.Geometry;
    using SyveRia.Utils.MathNet;
    using UnderfloorHeating.Common.Models;

    public class CommonFunctions
    {
        /// <summary>
        /// Width passed to GetPipeSegmentAsPolygon when a room line is thickened into a polygon for
        /// the overlap test in IsPolygonIntersectWithLine.
        /// </summary>
        private static readonly double wallPolygonSize = 20f;

        /// <summary>
        /// Controls if it intersect with lines or fully enclosed (no intersection) which is also not acceptable, so outer wall design stretches the wall a little to prevent that.
        /// </summary>
        /// <param name="cellBox">Cell box.</param>
        /// <param name="line">Room lines.</param>
        /// <returns>True if it intersects with lines or fully enclosed or false.</returns>
        public static bool IsLinePassesPolygon(Polygon2D cellBox, Line2D line)
        {
            // Each box edge is paired with its intersection with the given line. The point is
            // checked against the line's coordinate range here and against the edge's range in the
            // Where, so only points lying within both segments' extents are kept.
            var intersectionPoints = cellBox.Edges.Select(_e =>
           {
               var l = new Line2D(_e.StartPoint, _e.EndPoint);
               var inter = line.IntersectWith(l);
               // No intersection value, as for parallel lines: the tuple is kept but dropped by
               // the Where.
               if (!inter.HasValue)
               {
                   return (inter, l);
               }

               var minX = Math.Min(line.StartPoint.X, line.EndPoint.X); // min x of original line
               var maxX = Math.Max(line.StartPoint.X, line.EndPoint.X); // max x of original line
               var minY = Math.Min(line.StartPoint.Y, line.EndPoint.Y); // min y of original line
               var maxY = Math.Max(line.StartPoint.Y, line.EndPoint.Y); // max y of original line

               if (inter.Value.X < minX || inter.Value.X > maxX)
               {
                   return (null, l);
               }

               if (inter.Value.Y < minY || inter.Value.Y > maxY)
               {
                   return (null, l);
               }

               return (inter, l);
           }).Where(_elem =>
           {
               if (!_elem.Item1.HasValue)
               {
                   return false;
               }

               var minX = Math.Min(_elem.Item2.StartPoint.X, _elem.Item2.EndPoint.X);
               var maxX = Math.Max(_elem.Item2.StartPoint.X, _elem.Item2.EndPoint.X);
               var minY = Math.Min(_elem.Item2.StartPoint.Y, _elem.Item2.EndPoint.Y);
               var maxY = Math.Max(_elem.Item2.StartPoint.Y, _elem.Item2.EndPoint.Y);

               if (_elem.Item1.Value.X < minX || _elem.Item1.Value.X > maxX)
               {
                   return false;
               }

               if (_elem.Item1.Value.Y < minY || _elem.Item1.Value.Y > maxY)
               {
                   return false;
               }

               return true;
           })
           .Select(_elem => _elem.Item1).Distinct()
           .ToList();

            // True when the line meets the box edges at two or more distinct points, or when it
            // starts inside the box and meets at least one edge. Example: a segment from inside to
            // outside crosses one edge and returns true.
            return (intersectionPoints.Count > 1) || (cellBox.EnclosesPoint(line.StartPoint) && !(intersectionPoints.Count < 1));
        }

        public static bool IsPolygonIntersectWithLine(Polygon2D cellBox, List<Line2D> lines)
        {
            // Each room line is widened into a polygon wallPolygonSize wide, using the first item
            // of the returned tuple. Any stops at the first polygon that overlaps the cell box.
            return lines.Select(roomLine => GeometryHelpers.GetPipeSegmentAsPolygon(new Point3D(roomLine.StartPoint.X, roomLine.StartPoint.Y, 0), new Point3D(roomLine.EndPoint.X, roomLine.EndPoint.Y, 0), wallPolygonSize, 1).Item1).Any(roomLinePolygon => GeometryHelpers.PolygonsIntersect(cellBox, roomLinePolygon));
        }

        /// <summary>
        /// Returns the counter-clockwise angle from the positive X axis, from 0 up to but not
        /// including 360. Example: for (0, -1) AngleTo gives 90 and the cross product is negative,
        /// so the result is 270.
        /// </summary>
        public static double GetAngleOfUnitVector(Vector2D v)
        {
            if (v.Length > 1)
            {
                v = v.Normalize();
            }

            var referenceVector = new Vector2D(1, 0);
            var cp = referenceVector.CrossProduct(v);
            var angle = v.AngleTo(referenceVector).Degrees;
            if (cp < 0)
            {
                angle = 360 - angle;
            }

            return angle;
        }

        /// <summary>
        /// Unsigned angle between the two directions in degrees, from 0 to 180; normalizing only
        /// the longer vectors leaves it unchanged.
        /// </summary>
        public static double GetAbsAngleBetweenTwoVectors(Vector2D v1, Vector2D v2)
        {
            if (v1.Length > 1)
            {
                v1 = v1.Normalize();
            }

            if (v2.Length > 1)
            {
                v2 = v2.Normalize();
            }

            return Math.Abs(v1.AngleTo(v2).Degrees);
        }

        /// <summary>
        /// Linear scan for the index of the nearest point, compared as float distances. On ties the
        /// first index wins, since only a strictly smaller distance replaces it. An empty list
        /// gives -1.
        /// </summary>
        public static int GetClosestPointIndexInArray(Point2D refPoint, List<Point2D> points)
        {
            var result = -1;
            var min = float.MaxValue;
            for (var i = 0; i < points.Count; i++)
            {
                var dist = (float)points[i].DistanceTo(refPoint);
                if (dist < min)
                {
                    min = dist;
                    result = i;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps external walls to indices of the nearest room polygon points, which default to the
        /// active room's area points. startList gets, in wall order and possibly repeated, the
        /// index nearest each wall's inner start. endList collects both start and end indices
        /// without duplicates.
        /// </summary>
        public static (List<int>, List<int>) GetStartEndExternalWallsIndices(Ufh2DEnvParameters roomInfo, UserParameters? userInfo = null, List<Point2D>? points = null)
        {
            points ??= roomInfo.ActiveRoom.AreaPoints.Select(p => p.ToPoint2D()).ToList();
            var externalWalls = roomInfo.ExternalWalls.ToList();
            if (userInfo != null)
            {
                if (externalWalls.Count > 1)
                {
                    // For the Outwards or Inwards patterns with several external walls, only the
                    // wall with the longest inner line is kept, and the first of equal lengths
                    // wins. Example: inner lengths 300, 500, 500 keep the second wall.
                    if (userInfo.TargetRoutingPattern is RoutingPattern.Outwards or RoutingPattern.Inwards)
                    {
                        var maxDim = -1;
                        double maxDimLength = float.MinValue;
                        for (var i = 0; i < externalWalls.Count; i++)
                        {
                            var area = externalWalls[i].InnerLine.StartPoint.DistanceTo(externalWalls[i].InnerLine.EndPoint);
                            if (area > maxDimLength)
                            {
                                maxDimLength = area;
                                maxDim = i;
                            }
                        }

                        externalWalls = new List<ExternalWall> { externalWalls[maxDim] };
                    }
                }
            }

            var startList = new List<int>();
            var endList = new List<int>();

            foreach (var wall in externalWalls)
            {
                var start = GetClosestPointIndexInArray(wall.InnerLine.StartPoint, points);
                var end = GetClosestPointIndexInArray(wall.InnerLine.EndPoint, points);
                startList.Add(start);
                if (!endList.Contains(start))
                {
                    endList.Add(start);
                }

                if (!endList.Contains(end))
                {
                    endList.Add(end);
                }
            }

            return (startList, endList);
        }
    }
}

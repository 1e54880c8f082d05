/*
 * Extension methods for 2D polygons: a padded bounding box, edge enumeration, intersections with a
 * line, an even-odd point-in-polygon test, vertex replacement, and a pipeline that reduces a thin
 * polygon to line segments. LinefyGeometry runs that pipeline on a copy of the vertices. It takes
 * the shortest edge as a thickness limit, inserts projected points and merges near-duplicates. It
 * then casts perpendicular rays from the short edges and extends them to the boundary through
 * ExtendToLimits, GetIntersections and GetLineSegments. Finally it merges overlapping parallel
 * segments and drops short ones. The helpers that snap points together change the given list in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class Polygon2Extensions
    {
        /// <summary>
        /// Returns two corners, minimum first, each pushed outward by offset; a null or empty
        /// polygon gives an empty list. Example: vertices (0,0),(4,2),(1,5) with offset 1 give
        /// (-1,-1) and (5,6).
        /// </summary>
        public static List<IVector2> GetBoundingBox(this IPolygon2 p2, double offset = 0)
        {
            var boundingBox = new List<IVector2>();
            if (p2?.Vertices?.Any() != true)
            {
                return boundingBox;
            }
            var minX = p2.Vertices.ElementAt(0).X;
            var minY = p2.Vertices.ElementAt(0).Y;
            var maxX = minX;
            var maxY = minY;
            p2.Vertices.ToList().ForEach(pt => {
                if (pt.X < minX) minX = pt.X;
                if (pt.Y < minY) minY = pt.Y;
                if (pt.X > maxX) maxX = pt.X;
                if (pt.Y > maxY) maxY = pt.Y;
            });
            minX -= offset;
            minY -= offset;
            maxX += offset;
            maxY += offset;
            boundingBox.Add(new Vector2(minX, minY));
            boundingBox.Add(new Vector2(maxX, maxY));
            return boundingBox;
        }

        /// <summary>
        /// Edges within 0.01 of parallel to the line are skipped. The remaining edges are
        /// intersected as infinite lines, and a hit is kept only if it lies within 0.001 of the
        /// edge itself. A hit at a shared vertex can be reported once for each of its two edges.
        /// </summary>
        public static List<Vector2> GetIntersections(this IPolygon2 polygon, Line2 line)
        {
            var segments = polygon.GetLineSegments();

            var intersections = new List<Vector2>();

            foreach (var segment in segments
                .Where(segment => !segment.ToLine().AreParallel(line, 0.01)))
            {
                var intersection = segment.ToLine().IntersectWith(line);
                if (!intersection.HasValue)
                {
                    continue;
                }

                if (segment.IsOnSegment(intersection.Value, 0.001))
                {
                    intersections.Add(intersection.Value);
                }
            }

            return intersections;
        }

        /// <summary>
        /// Turns the index pairs from GetLineSegmentIndexes into segments, in vertex order.
        /// </summary>
        public static List<LineSegment2> GetLineSegments(this IPolygon2 polygon)
        {
            var pts = polygon.Vertices.ToList();
            return polygon.GetLineSegmentIndexes().ConvertAll(tuple => new LineSegment2(pts[tuple.Item1], pts[tuple.Item2]));
        }
        /// <summary>
        /// With fewer than two vertices there are no edges, and two vertices give the single pair
        /// (0,1). Three or more also get the closing edge, so four vertices give
        /// (0,1),(1,2),(2,3),(3,0).
        /// </summary>
        public static List<(int index1, int index2)> GetLineSegmentIndexes(this IPolygon2 polygon)
        {
            var segmentIndexes = new List<(int index1, int index2)>();
            var count = polygon.Vertices.ToList().Count;
            if (count < 2)
            {
                return segmentIndexes;
            }
            for (int i = 0; i < count-1; i++)
            {
                segmentIndexes.Add((i, i+1));
            }
            if (count > 2)
            {
                segmentIndexes.Add((count-1, 0));
            }

            return segmentIndexes;
        }
        /// <summary>
        /// Determines if a given point is inside a polyline
        /// </summary>
        public static bool IsPointInside(this IPolygon2 polygon, IVector2 pt)
        {
            bool result = false;
            var pts = polygon.Vertices.ToList();

            int vertexCount = pts.Count();
            // k trails i as the previous vertex; it starts at the last vertex so the closing edge
            // is tested too.
            int k = vertexCount - 1;

            for (int i = 0; i < vertexCount; i++)
            {
                // Edges that straddle the horizontal line through pt pass this half-open test;
                // horizontal edges never do, so the division below never divides by zero.
                if ((pts[i].Y < pt.Y && pts[k].Y >= pt.Y) || (pts[k].Y < pt.Y && pts[i].Y >= pt.Y))
                {
                    // Computes the X where the edge crosses pt's horizontal line, and toggles on
                    // each crossing to the left of pt. Example: in square (0,0),(2,0),(2,2),(0,2),
                    // point (1,1) is crossed only by the edge at x=0, so the result is true.
                    if (pts[i].X + (pt.Y - pts[i].Y) / (pts[k].Y - pts[i].Y) * (pts[k].X - pts[i].X) < pt.X)
                    {
                        result = !result;
                    }
                }
                k = i;
            }
            return result;

        }

        /// <summary>
        /// Replaces only the first vertex within tolerance of orgPt and returns whether one was
        /// found; the index from the ToList copy is used to write into polygon.Vertices.
        /// </summary>
        public static bool UpdatePolygonPoint(this Polygon2 polygon, Vector2 orgPt, Vector2 newPt, double tolerance = 0.001)
        {
            var oldPointIndex = polygon.Vertices.ToList().FindIndex(vertex => vertex.DistanceTo(orgPt) < tolerance);
            if (oldPointIndex != -1)
            {
                polygon.Vertices[oldPointIndex] = newPt;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: a 0.2 by 5 rectangle gives a limit of 0.21, and its 5-long edges exceed 0.231,
        /// so it is processed. A polygon whose edges are all near the shortest one returns an empty
        /// list.
        /// </summary>
        public static List<LineSegment2> LinefyGeometry(this Polygon2 polygon)
        {
            var wallThicknessLimit = polygon.GetShortestSegmentLength() + 0.01;
            if (!polygon.GetLineSegments().Any(segment => segment.Length > wallThicknessLimit * 1.1))
            {
                return new List<LineSegment2>();
            }

            // The ToList copy lets the helpers insert and remove points without changing the
            // polygon.
            var vertices = polygon.Vertices.ToList();
            AddExtraPoints(vertices, wallThicknessLimit);
            MergeDuplicatePoints(vertices);

            var startRays = RayCastLinesFromEndSegments(vertices, polygon, wallThicknessLimit);
            MergeSegments(startRays);
            // Keeps only segments longer than the diagonal of a limit-sized square plus 0.01,
            // about 0.307 for a limit of 0.21.
            RemoveShortSegments(startRays, wallThicknessLimit * Math.Sqrt(2) + 0.01);

            return startRays;
        }

        /// <summary>
        /// Edges no longer than minLenThershold are ignored; if none are longer, Min on the empty
        /// sequence throws InvalidOperationException.
        /// </summary>
        public static double GetShortestSegmentLength(this Polygon2 polygon, double minLenThershold = 0.1)
        {
            return polygon.GetLineSegments().Where(ls => ls.Length > minLenThershold).Min(ls => ls.Length);
        }

        /// <summary>
        /// For each vertex i and each edge j to j_end (wrapping to 0, except for i == 0), edges
        /// touching i or its index neighbours are skipped. Vertex i is projected onto the edge only
        /// when one of its own edges is parallel to it. The projection is inserted after j when it
        /// is nearer than tresholdDistance and more than 0.1 from both ends of the edge. The list
        /// grows while it is scanned, and both loops reread Count.
        /// </summary>
        internal static void AddExtraPoints(List<Vector2> vertices, double tresholdDistance)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                for (int j = 0; j < vertices.Count; j++)
                {
                    // At the last j the edge wraps to vertex 0; j_end is -1 when i is 0, which
                    // skips that pair.
                    int j_end = j < vertices.Count - 1 ? j + 1 : i > 0 ? 0 : -1;
                    if (j_end < 0
                        || Math.Abs(i - j) <= 1 || Math.Abs(i - j_end) <= 1
                        )
                    {
                        continue;
                    }

                    var vx = vertices[i];
                    var v1 = vertices[j];
                    var v2 = vertices[j_end];
                    var segment1 = new LineSegment2(v1, v2);

                    // We only add points if we are extending the existing segment
                    if (
                        (i > 0 && new LineSegment2(vertices[i - 1], vertices[i]).AreParallel(segment1, 0.01))
                        || (i < vertices.Count - 1 && new LineSegment2(vertices[i], vertices[i + 1]).AreParallel(segment1, 0.01))
                        )
                    {
                        if (segment1.ClosestDistanceTo(vx, out Vector2 projected) < tresholdDistance
                            && projected.DistanceTo(v1) > 0.1
                            && projected.DistanceTo(v2) > 0.1
                            )
                        {
                            vertices.Insert(j + 1, projected);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Each vertex is compared with its current successor, wrapping from last to first, and the
        /// successor is removed if it lies within tresholdDistance.
        /// </summary>
        private static void MergeDuplicatePoints(List<Vector2> vertices, double tresholdDistance = 0.01)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                var lastIndx = vertices.Count - 1;
                var i_next = i == lastIndx ? 0 : i + 1;
                if (vertices[i].DistanceTo(vertices[i_next]) < tresholdDistance)
                {
                    vertices.RemoveAt(i_next);
                }
            }
        }

        /// <summary>
        /// Pairs are read from the unchanged input and written to a copy, so one snap does not feed
        /// into the next pair in the same pass. Example: (0,0) and (0.04,0) with snapDistance 0.05
        /// both become (0.02,0). A vertex close to both neighbours keeps the later midpoint.
        /// </summary>
        internal static void SnapAdjacentPointsTogether(List<Vector2> verticies, double snapDistance, IEnumerable<Vector2> validVerticies = null)
        {
            var newPoints = verticies.ToList();
            for (int i = 0; i < verticies.Count; i++)
            {
                var i_prev = i == 0 ? verticies.Count - 1 : i - 1;
                var p1 = verticies[i_prev];
                var p2 = verticies[i];

                // if we only should snap points that are in the set of valid verticies then skip otherwise
                if (validVerticies != null && !(validVerticies.Contains(p1) && validVerticies.Contains(p2)))
                {
                    continue;
                }

                if ((p1 - p2).Length() < snapDistance)
                {
                    var newPoint = (p1 + p2) / 2;
                    newPoints[i] = newPoint;
                    newPoints[i_prev] = newPoint;
                }
            }
            verticies.Clear();
            verticies.AddRange(newPoints);
        }

        /// <summary>
        /// Compares only pairs at least two indices apart; adjacent pairs are handled by
        /// SnapAdjacentPointsTogether.
        /// </summary>
        internal static void SnapNonAdjacentPointsTogether(List<Vector2> verticies, double snapDistance)
        {
            var newPoints = verticies.ToList();
            for (int i = 0; i < verticies.Count; i++)
            {
                for (int j = i + 2; j < verticies.Count; j++)
                {
                    // first and last point are adjacent
                    if (i == 0 && j == verticies.Count - 1)
                    {
                        continue;
                    }

                    var p1 = verticies[i];
                    var p2 = verticies[j];

                    if ((p1 - p2).Length() < snapDistance)
                    {
                        var newPoint = (p1 + p2) / 2;
                        newPoints[i] = newPoint;
                        newPoints[j] = newPoint;
                    }
                }
            }
            verticies.Clear();
            verticies.AddRange(newPoints);
        }

        /// <summary>
        /// Compares every pair, adjacent or not, reading originals and writing midpoints into the
        /// copy.
        /// </summary>
        internal static void SnapPointsTogether(List<Vector2> verticies, double snapDistance)
        {
            var newPoints = verticies.ToList();
            for (int i = 0; i < verticies.Count; i++)
            {
                for (int j = i+1; j < verticies.Count; j++)
                {
                    var p1 = verticies[i];
                    var p2 = verticies[j];

                    if ((p1 - p2).Length() < snapDistance)
                    {
                        var newPoint = (p1 + p2) / 2;
                        newPoints[i] = newPoint;
                        newPoints[j] = newPoint;
                    }
                }
            }
            verticies.Clear();
            verticies.AddRange(newPoints);
        }

        /// <summary>
        /// Each merge replaces segment i and removes segment j. When a pass merged anything and
        /// more than one segment remains, the method recurses until a pass merges nothing.
        /// </summary>
        internal static void MergeSegments(List<LineSegment2> segments)
        {
            var count = segments.Count;
            for (int i = 0; i < segments.Count-1; i++)
            {
                for (int j = i+1; j < segments.Count; j++)
                {
                    if (TryMergeSegments(segments[i], segments[j], out LineSegment2? mergedSegment))
                    {
                        segments[i] = mergedSegment.Value;
                        segments.RemoveAt(j);
                    }
                }
            }

            if (segments.Count > 1 && count > segments.Count)
            {
                MergeSegments(segments);
            }
        }

        /// <summary>
        /// Segments merge when they are parallel within 0.1 and at least one endpoint lies within
        /// 0.1 of the other segment.
        /// </summary>
        private static bool TryMergeSegments(LineSegment2 segment1, LineSegment2 segment2, out LineSegment2? mergedSegment)
        {
            mergedSegment = null;

            if (!segment1.AreParallel(segment2, 0.1))
            {
                return false;
            }

            if (!segment2.IsOnSegment(segment1.Start, 0.1) && !segment2.IsOnSegment(segment1.End, 0.1) &&
                !segment1.IsOnSegment(segment2.Start, 0.1) && !segment1.IsOnSegment(segment2.End, 0.1))
            {
                return false;
            }

            var pts = new List<Vector2>()
            {
                segment1.Start, segment1.End, segment2.Start, segment2.End
            };

            // The four endpoints are sorted along the dominant axis of segment1 and the extremes
            // are kept. Example: (0,0)-(2,0) and (1,0)-(3,0) sort by X to (0,0),(1,0),(2,0),(3,0)
            // and merge to (0,0)-(3,0).
            if (Math.Abs(segment1.Direction.X) > Math.Abs(segment1.Direction.Y))
            {
                pts = pts.OrderBy(p => p.X).ToList();
            }
            else
            {
                pts = pts.OrderBy(p => p.Y).ToList();
            }

            mergedSegment = new LineSegment2(pts[0], pts[3]);
            return true;
        }

        private static List<LineSegment2> RayCastLinesFromEndSegments(List<Vector2> vertices, Polygon2 limits, double segmentLengthThreshold)
        {
            var segments = new List<LineSegment2>();
            var lastIndx = vertices.Count - 1;

            for (int i = 0; i < vertices.Count; i++)
            {
                var i_next = i == lastIndx ? 0 : i + 1;
                var P1 = vertices[i];
                var P2 = vertices[i_next];

                var segLen = P1.DistanceTo(P2);
                // Only edges with a length above zero and below the threshold cast rays; in a thin
                // strip these are its end caps.
                if (segLen <= 0 || segLen >= segmentLengthThreshold)
                {
                    continue;
                }

                var center = (P1 + P2) / 2;

                var dir = (P2 - P1).UnitVector();
                // The two unit rays start at the edge midpoint and point perpendicular to the edge
                // on each side. Example: edge (0,0)-(0,0.2) gives centre (0,0.1) and directions
                // (1,0) and (-1,0).
                var perpDir = new Vector2(dir.Y, -dir.X);
                var perpDirOpp = new Vector2(-dir.Y, dir.X);

                var ray1 = new LineSegment2(center, center + perpDir);
                var ray2 = new LineSegment2(center, center + perpDirOpp);

                var rays = new List<LineSegment2>();
                rays.Add(ray1);
                rays.Add(ray2);

                ExtendToLimits(rays, limits);
                segments.AddRange(rays);
            }

            return segments;
        }

        private static void RemoveShortSegments(List<LineSegment2> segments, double limit)
        {
            segments.RemoveAll(segment => segment.Length < limit);
        }

        /// <summary>
        /// Each segment's infinite line is intersected with the boundary of limits. Start moves
        /// back to the nearest hit behind it, against Direction, and End moves forward to the
        /// nearest hit ahead of it.
        /// </summary>
        public static void ExtendToLimits(List<LineSegment2> segments, Polygon2 limits)
        {
            for (int i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                var line = segment.ToLine();
                var intersections = limits.GetIntersections(line);
                var intersectionsInRayDirection = intersections.ConvertAll(intersection => (intersection, (intersection - segment.Start).UnitVector(), (intersection - segment.Start).Length))
                    .Where(tuple => tuple.Item2.IsAlmostEqual(-1 * segment.Direction, 0.001)).ToList();

                if (intersectionsInRayDirection.Any())
                {
                    segment.Start = intersectionsInRayDirection.OrderBy(candicate => candicate.Item3).First().Item1;
                }

                var intersectionsInSegmentDirection = intersections.ConvertAll(intersection => (intersection, (intersection - segment.End).UnitVector(), (intersection - segment.End).Length))
                    .Where(tuple => tuple.Item2.IsAlmostEqual(segment.Direction, 0.001)).ToList();

                // The segment is written back only here, together with the moved Start.
                if (intersectionsInSegmentDirection.Any())
                {
                    segment.End = intersectionsInSegmentDirection.OrderBy(candicate => candicate.Item3).First().Item1;
                    segments[i] = segment;
                }
                else
                {
                    // Segments with no boundary hit ahead of End are removed, and i is decremented
                    // so the next segment is not skipped. This can happen for a ray pointing out
                    // of the polygon.
                    segments.RemoveAt(i--);
                }

            }

        }
    }
}

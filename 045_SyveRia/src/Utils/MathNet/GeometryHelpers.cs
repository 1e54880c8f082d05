/*
 * Planar geometry helpers over MathNet.Spatial types for overlap, area, pipe footprints, vertical
 * range checks and point-to-polygon distance. Overlap tests and intersections go through Clipper,
 * which works on integer points. Vertex coordinates are therefore truncated to int before
 * clipping, and intersection polygons come back with whole-number coordinates. GetCoverage and
 * CompareSize build ratios from GetAreaQuickAndDirty. The GetDistance overloads chain from polygon
 * to outline to single edge and return the nearest point and edge through out parameters.
 */
using ClipperLib;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Utils.MathNet
{
    public static class GeometryHelpers
    {
        public static (Point2D min, Point2D max) GetAxisAlignedBoundingBox(Polygon2D polygon)
        {
            return polygon.GetAxisAlignedBoundingBox();
        }

        public static bool PolygonsIntersect(this Polygon2D polygon1, Polygon2D polygon2)
        {
            if (polygon1 == null || polygon2 == null)
            {
                throw new ArgumentNullException();
            }

            // Cheap bounding-box rejection; Clipper only runs when the boxes overlap or touch.
            if (!CanPolygonsIntersect(polygon1, polygon2))
            {
                return false;
            }

            var clipper = new Clipper();

            // The (int) cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2; detail
            // finer than one unit is lost before clipping.
            clipper.AddPolygon(polygon1.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptClip);
            clipper.AddPolygon(polygon2.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptSubject);

            var result = new List<List<IntPoint>>();

            // True only when clipping succeeds and yields at least one polygon.
            return clipper.Execute(ClipType.ctIntersection, result) && result.Count > 0;
        }

        /// <summary>
        /// Compares extents axis by axis and returns false on the first gap. The comparisons are
        /// strict, so boxes that only share an edge, such as maxX 5 and minX 5, still count as
        /// possibly intersecting.
        /// </summary>
        private static bool CanPolygonsIntersect(Polygon2D polygon1, Polygon2D polygon2)
        {
            double poly1_maxX = polygon1.Vertices.Max(v => v.X);
            double poly2_minX = polygon2.Vertices.Min(v => v.X);

            if (poly1_maxX < poly2_minX)
            {
                return false;
            }

            double poly1_minX = polygon1.Vertices.Min(v => v.X);
            double poly2_maxX = polygon2.Vertices.Max(v => v.X);

            if (poly2_maxX < poly1_minX)
            {
                return false;
            }

            double poly1_maxY = polygon1.Vertices.Max(v => v.Y);
            double poly2_minY = polygon2.Vertices.Min(v => v.Y);

            if (poly1_maxY < poly2_minY)
            {
                return false;
            }

            double poly1_minY = polygon1.Vertices.Min(v => v.Y);
            double poly2_maxY = polygon2.Vertices.Max(v => v.Y);

            if (poly2_maxY < poly1_minY)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the percentage of overlap
        /// </summary>
        public static double GetCoverage(Polygon2D target, Polygon2D cover)
        {
            // Intersections use truncated integer coordinates, while the target area uses the
            // original ones. Example: target square 0..10 and cover 5..15 by 0..10 give an overlap
            // of 50 over 100, so 0.5. A target area of zero makes the double division give
            // infinity or NaN.
            var intersections = GetPolygonIntersection(cover, target);
            var targetArea = GetAreaQuickAndDirty(target);


            return intersections.Sum(intersection => GetAreaQuickAndDirty(intersection)) / targetArea;
        }

        /// <summary>
        /// Ratio of the area of <paramref name="polygon"/> to the area of <paramref name="compareTo"/>
        /// </summary>
        public static double CompareSize(Polygon2D polygon, Polygon2D compareTo)
        {

            var polygonArea = GetAreaQuickAndDirty(polygon);
            var compareToArea = GetAreaQuickAndDirty(compareTo);

            // Example: areas 50 and 100 give 0.5. A zero compareTo area gives infinity or NaN
            // rather than an exception.
            return polygonArea / compareToArea;
        }

        /// <summary>
        /// Adds triangles originating from a centroid to get the total area of a non-intersecting polygon
        ///
        /// Quick and dirty
        /// </summary>
        public static double GetAreaQuickAndDirty(Polygon2D polygon)
        {
            //get the centroid of the polygon
            //poor man's centroid since MathNet sucks
            var vertexCount = (float)polygon.VertexCount;
            // Vertex average, not the area centroid. The triangles are summed without sign, so the
            // total is exact only when each edge can be seen from this point, as with a convex
            // polygon.
            var polygonCentroid = new Point2D(polygon.Vertices.Sum(v => v.X) / vertexCount, polygon.Vertices.Sum(v => v.Y) / vertexCount);

            //iterate through all the vertices to get a sum of triangle areas for polygon
            double area = 0;
            bool first = true;

            var previousPoint = polygonCentroid;
            foreach (var current in polygon.Vertices)
            {
                // The first vertex only seeds previousPoint. Each later vertex closes one triangle
                // with its predecessor and the centroid.
                if (first)
                {
                    first = false;
                    previousPoint = current;
                    continue;
                }

                area += CalculateTriangleSize(previousPoint, current, polygonCentroid);

                previousPoint = current;
            }

            if (!first)
            {
                // Closes the ring from the last vertex back to the first. Example: square
                // (0,0),(10,0),(10,10),(0,10) has centroid (5,5) and four triangles of 25 each, so
                // the area is 100. With no vertices this step is skipped and 0 is returned.
                area += CalculateTriangleSize(previousPoint, polygon.Vertices.First(), polygonCentroid);
            }

            return area;
        }

        private static double CalculateTriangleSize(Point2D a, Point2D b, Point2D c)
        {

            var ab = b - a;
            var ac = c - a;
            var bc = c - b;

            var distanceAB = Math.Sqrt(ab.X * ab.X + ab.Y * ab.Y);
            var distanceAC = Math.Sqrt(ac.X * ac.X + ac.Y * ac.Y);
            var distanceBC = Math.Sqrt(bc.X * bc.X + bc.Y * bc.Y);

            //Herons formula for triangle side
            var semiPerimeter = (distanceAB + distanceAC + distanceBC) / 2;
            // Heron's formula on the three side lengths. Example: sides 3, 4 and 5 give
            // semi-perimeter 6 and sqrt(6*3*2*1) = 6.
            return Math.Sqrt(semiPerimeter * (semiPerimeter - distanceAB) * (semiPerimeter - distanceAC) * (semiPerimeter - distanceBC));
        }

        public static List<Polygon2D> GetPolygonIntersection(Polygon2D polygon1, Polygon2D polygon2)
        {
            if (polygon1 == null || polygon2 == null)
            {
                throw new ArgumentNullException();
            }

            var clipper = new Clipper();

            // Same truncation to int as in PolygonsIntersect; polygon1 is the clip polygon and
            // polygon2 the subject.
            clipper.AddPolygon(polygon1.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptClip);
            clipper.AddPolygon(polygon2.Vertices.Select(v => new IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptSubject);

            var result = new List<List<IntPoint>>();

            // Each result ring becomes one Polygon2D, so disjoint overlap pieces come back as
            // separate polygons.
            if (clipper.Execute(ClipType.ctIntersection, result))
            {
                return result.ConvertAll((pointList) =>
                    new Polygon2D(
                        pointList.ConvertAll<Point2D>((p) => new Point2D(p.X, p.Y))
                        ));
            }

            // Null, not an empty list, when Clipper reports failure.
            return null;
        }

        public static (Polygon2D polygon, double zLower, double zUpper) GetPipeSegmentAsPolygon(Point3D pt1, Point3D pt2, double pipeSize, double verticalTolerance = 1)
        {
            // Vertical means the horizontal distance between the ends is within the tolerance
            // while the height difference exceeds it. A short segment within the tolerance in both
            // directions takes the sloped path below.
            var isVertical = pt1.DistanceTo(new Point3D(pt2.X, pt2.Y, pt1.Z)) <= verticalTolerance && Math.Abs(pt1.Z - pt2.Z) > verticalTolerance;

            var halfPipeside = pipeSize / 2;

            // Vertical pipes get a pipeSize square centred on pt1, and their z band is not padded
            // by half the pipe size.
            if (isVertical)
            {
                //don't bother with vertical stubs
                return (new Polygon2D(
                        new Point2D(pt1.X - halfPipeside, pt1.Y - halfPipeside),
                        new Point2D(pt1.X + halfPipeside, pt1.Y - halfPipeside),
                        new Point2D(pt1.X + halfPipeside, pt1.Y + halfPipeside),
                        new Point2D(pt1.X - halfPipeside, pt1.Y + halfPipeside)),
                            Math.Min(pt1.Z, pt2.Z),
                            Math.Max(pt1.Z, pt2.Z)
                        );
            }

            // The Rotate calls below discard their results, so this direction is what reaches the
            // cross product.
            var pipeDirectionUnit = (pt2 - pt1).Normalize();

            var zAxis = new Vector3D(0, 0, 1).Normalize();
            pipeDirectionUnit.Rotate(zAxis, Angle.FromDegrees(-90));
            pipeDirectionUnit.Rotate(zAxis, Angle.FromDegrees(90));

            // Direction crossed with +z gives (dy, -dx, 0), the right-hand side seen from above.
            // Example: direction (1,0,0) gives (0,-1,0). For a sloped pipe this vector is shorter
            // than 1, so the footprint narrows with the slope.
            var pipeDirectionUnit_NCW = pipeDirectionUnit.CrossProduct(zAxis);
            var pipeDirectionUnit_NCCW = pipeDirectionUnit_NCW.Negate();

            // The corners run pt1 right, pt2 right, pt2 left, pt1 left, then Z is dropped.
            // Example: pt1 (0,0,0), pt2 (10,0,0) and size 2 give (0,-1),(10,-1),(10,1),(0,1).
            var polygonSidePoints = new[] {
                                                    pt1 + halfPipeside * pipeDirectionUnit_NCW,
                                                    pt2 + halfPipeside * pipeDirectionUnit_NCW,
                                                    pt2 + halfPipeside * pipeDirectionUnit_NCCW,
                                                    pt1 + halfPipeside * pipeDirectionUnit_NCCW }
                                                    .Select(pt => new Point2D(pt.X, pt.Y)).ToList();

            var polygon = new Polygon2D(polygonSidePoints);

            var zLower = Math.Min(pt1.Z, pt2.Z);
            var zUpper = Math.Max(pt1.Z, pt2.Z);

            // The z band is padded by half the pipe size on both ends, so the example above spans
            // -1 to 1.
            return (polygon, zLower - halfPipeside, zUpper + halfPipeside);
        }

        /// <summary>
        /// True when either end of the object's range lies within the limits, with near equality at
        /// the boundaries; an object spanning past both limits also counts.
        /// </summary>
        public static bool IsInRange(this double limitingLoZ, double limitingHiZ, double objLoZ, double objHiZ)
        {
            // checks whether the object's range reaches into the specified range

            if (objLoZ.AlmostEqual(limitingLoZ) || (objLoZ > limitingLoZ && objLoZ < limitingHiZ)) return true;
            // AlmostEqual from MathNet.Numerics treats values within a small tolerance as equal,
            // so touching either limit counts. Example: limits 0..10 and an object 10..15 is in
            // range.
            if (objLoZ.AlmostEqual(limitingHiZ) || objHiZ.AlmostEqual(limitingHiZ)) return true;
            if (objHiZ > limitingLoZ && objHiZ < limitingHiZ) return true;
            // Example: limits 0..10 and an object -5..20 reach this check and return true; an
            // object 12..15 returns false.
            if (objLoZ < limitingLoZ && objHiZ > limitingHiZ) return true;
            return false;
        }

        public static double GetDistance(Point2D point, Polygon2D polygon, out Point2D? closestPoint)
        {
            return GetDistance(point, polygon, out closestPoint, out _);
        }

        public static double GetDistance(Point2D point, Polygon2D polygon, out Point2D? closestPoint, out LineSegment2D? closestEdge)
        {
            // Inside the polygon the distance is 0, the point is its own closest point and no edge
            // is given.
            if (polygon.EnclosesPoint(point))
            {
                closestPoint = point;
                closestEdge = null;
                return 0;
            }

            return GetDistanceToOutline(point, polygon, out closestPoint, out closestEdge);
        }

        public static double GetDistanceToOutline(this Point2D point, Polygon2D polygon, out Point2D? closestPoint)
        {
            return GetDistanceToOutline(point, polygon, out closestPoint, out _);
        }

        public static double GetDistanceToOutline(Point2D point, Polygon2D polygon, out Point2D? closestPoint, out LineSegment2D? closestEdge)
        {
            // Seeded with the first vertex and edge, so a polygon with no vertices or edges makes
            // LINQ First throw.
            closestPoint = polygon.Vertices.First();
            closestEdge = polygon.Edges.First();
            var nearestDistance = (closestPoint.Value - point).Length;

            foreach (var edge in polygon.Edges)
            {
                var distance = GetDistance(point, edge, out Point2D? edgeClosestPoint);

                // Only a strictly smaller distance replaces the best, so on ties the earlier edge
                // is kept.
                if (edgeClosestPoint != null && distance < nearestDistance)
                {
                    closestEdge = edge;
                    closestPoint = edgeClosestPoint;
                    nearestDistance = distance;
                }
            }
            return nearestDistance;
        }

        public static double GetDistance(Point2D point, LineSegment2D segment, out Point2D? closestPoint)
        {
            closestPoint = null;

            // A segment with distinct ends uses the line's closest point, and the true flag keeps
            // that point on the segment.
            if (segment.StartPoint != segment.EndPoint)
            {
                var line = new Line2D(segment.StartPoint, segment.EndPoint);

                closestPoint = line.ClosestPointTo(point, true);
                return (closestPoint.Value - point).Length;
            }
            else
            {
                // A segment whose ends coincide is a point, so the distance is measured to its
                // start.
                closestPoint = segment.StartPoint;
                return (closestPoint.Value - point).Length;
            }
        }
    }
}

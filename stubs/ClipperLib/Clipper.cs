// Stand-in for the old ClipperLib polygon clipping API (Clipper, IntPoint, OffsetPolygons, Area, AddPolygon/Execute); the work is handed on to Clipper2.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection }

    public enum JoinType { jtSquare, jtMiter }

    public class Clipper
    {
        private readonly Paths64 _subject = new Paths64();
        private readonly Paths64 _clip = new Paths64();

        public bool AddPolygon(List<IntPoint> polygon, PolyType polyType)
        {
            if (polygon == null || polygon.Count < 3) return false;
            (polyType == PolyType.ptClip ? _clip : _subject).Add(ToPath(polygon));
            return true;
        }

        /// <summary>Clips the subject polygons by the clip polygons (even-odd filling) into solution.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            solution.Clear();
            solution.AddRange(FromPaths(Clipper2Lib.Clipper.Intersect(_subject, _clip, FillRule.EvenOdd)));
            return true;
        }

        /// <summary>Grows (positive delta) or shrinks (negative delta) closed polygons.</summary>
        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polygons, double delta, JoinType joinType = JoinType.jtSquare)
        {
            var paths = new Paths64(polygons.Select(ToPath));
            var join = joinType == JoinType.jtMiter ? Clipper2Lib.JoinType.Miter : Clipper2Lib.JoinType.Square;
            return FromPaths(Clipper2Lib.Clipper.InflatePaths(paths, delta, join, EndType.Polygon));
        }

        /// <summary>Signed area of a polygon; positive when its points run counter-clockwise.</summary>
        public static double Area(List<IntPoint> polygon) => Clipper2Lib.Clipper.Area(ToPath(polygon));

        private static Path64 ToPath(List<IntPoint> polygon) => new Path64(polygon.Select(p => new Point64(p.X, p.Y)));

        private static List<List<IntPoint>> FromPaths(Paths64 paths) =>
            paths.Select(path => path.Select(p => new IntPoint(p.X, p.Y)).ToList()).ToList();
    }
}

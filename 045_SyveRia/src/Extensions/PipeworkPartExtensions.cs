using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Extensions
{
    public static class PipeworkPartExtensions
    {
        /// <summary>
        /// The points of a route given as parts: the start of each part and the end of the last.
        /// A point on the one before it (where a bend starts at its segment's end) is left out.
        /// </summary>
        public static List<Point3<double>> ToPoint3List(this IEnumerable<IPipeworkPart> parts)
        {
            var list = parts?.ToList() ?? new List<IPipeworkPart>();
            if (list.Count == 0) return new List<Point3<double>>();
            var result = new List<Point3<double>>();
            foreach (var point in list.Select(p => p.StartPoint).Concat(new[] { list.Last().EndPoint }))
            {
                if (result.Count == 0 || result[result.Count - 1].ToPoint3D().DistanceTo(point.ToPoint3D()) > 1e-6) result.Add(point);
            }
            return result;
        }

        public static List<Point3D> ToPoint3DList(this IEnumerable<IPipeworkPart> parts) =>
            parts.ToPoint3List().Select(p => p.ToPoint3D()).ToList();

        /// <summary>
        /// The points with Z dropped, cut to whole units; a point closer than minDistance to the
        /// last kept point is left out.
        /// </summary>
        public static List<Int2> ToInt2List(this IEnumerable<Point3<double>> points, int minDistance = 0)
        {
            var result = new List<Int2>();
            foreach (var point in points ?? Enumerable.Empty<Point3<double>>())
            {
                var cell = new Int2((int)point.X, (int)point.Y);
                if (result.Count == 0 || result[result.Count - 1].DistanceTo(cell) >= minDistance) result.Add(cell);
            }
            return result;
        }

        /// <summary>The points with Z dropped.</summary>
        public static List<Point2<double>> ToPoint2List(this IEnumerable<Point3<double>> points) =>
            points?.Select(p => new Point2<double>(p.X, p.Y)).ToList() ?? new List<Point2<double>>();
    }
}

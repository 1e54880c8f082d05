/*
 * Builds a polyline parallel to a given one by shifting each segment sideways along its direction
 * turned 90 degrees. Neighbouring shifted segments are then joined where their lines meet. The
 * output keeps one point per input point: the first segment's shifted start, one joint per
 * interior vertex, and the last segment's shifted end. For example, 3 points give 2 segments, 1
 * joint and 3 points. One overload shifts by a fixed distance, the other by a distance derived
 * from each grid cell's size.
 */
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using SyveRia.Models.Grid;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
    public class Polyline2DOffsetter : IPolyline2DOffsetter
    {
        public List<Point2D> OffsetPolyline2D(List<Point2D> polyLine, double offset)
        {
            // With fewer than two points there is no segment to shift, so the same list instance
            // is returned unchanged.
            if (polyLine.Count < 2)
            {
                return polyLine;
            }

            var offsetLines = polyLine
               .Pairwise((p1, p2) =>
               {
                   var line = new Line2D(p1, p2);
                   var normDir = line.Direction.Rotate(Angle.FromDegrees(90));
                   var p1_ = p1 + normDir * offset;
                   var p2_ = p2 + normDir * offset;
                   return new Line2D(p1_, p2_);
               })
               .ToList();

            var offsetPline = new List<Point2D>()
            {
                offsetLines.First().StartPoint
            };
            offsetLines
                .Pairwise((l1, l2) =>
                {
                    // IntersectWith gives no value when the two lines are parallel, as with
                    // collinear segments. The joint then falls back to the point on the first line
                    // closest to the second line's start.
                    var intersect = l1.IntersectWith(l2);
                    return intersect.HasValue ? intersect.Value :
                        l1.ClosestPointTo(l2.StartPoint);
                })
                .ForEach(pt => offsetPline.Add(pt));
            offsetPline.Add(offsetLines.Last().EndPoint);

            return offsetPline;
        }

        public List<Point2D> OffsetPolyline2D(List<GridCell> polyLine, double offsetMultiplyer)
        {
            if (polyLine.Count < 2)
            {
                return polyLine
                    .Select(_cell => _cell.Point.Value)
                    .ToList();
            }

            var offsetLines = polyLine
               .Pairwise((p1, p2) =>
               {
                   var line = new Line2D(p1.Point.Value, p2.Point.Value);
                   var normDir = line.Direction.Rotate(Angle.FromDegrees(90));
                   // Each endpoint moves by offsetMultiplyer × its own CellSize / 4, e.g. 2 × 100
                   // / 4 = 50. When neighbouring cells differ in size, the shifted segment is not
                   // parallel to the original.
                   var p1_ = p1.Point.Value + normDir * (offsetMultiplyer * p1.CellSize / 4);
                   var p2_ = p2.Point.Value + normDir * (offsetMultiplyer * p2.CellSize / 4);
                   return new Line2D(p1_, p2_);
               })
               .ToList();

            var offsetPline = new List<Point2D>()
            {
                offsetLines.First().StartPoint
            };
            offsetLines
                .Pairwise((l1, l2) =>
                {
                    var intersect = l1.IntersectWith(l2);
                    return intersect.HasValue ? intersect.Value :
                        l1.ClosestPointTo(l2.StartPoint);
                })
                .ForEach(pt => offsetPline.Add(pt));
            offsetPline.Add(offsetLines.Last().EndPoint);

            return offsetPline;
        }
    }
}

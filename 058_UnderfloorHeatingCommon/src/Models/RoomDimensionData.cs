/*
 * Describes a room laid over a square grid of pipe cells. It holds bounding boxes, points and
 * polygons in both the normalized frame and the real frame, anchored on the centre of cell (0,0).
 * Cell positions are found by stepping from that centre in multiples of the pipe distance.
 */
using ClipperLib;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class RoomDimensionData
    {
        #region Public Properties

        public (Point2D, Point2D) BoundingBoxNormalized { get; set; }

        public (Point2D, Point2D) BoundingBox { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public List<IntPoint> NormalizedRoomPts { get; set; }

        public Point2D ZeroCellCenterNormalized { get; set; }

        public Point2D ZeroCellCenterPt { get; set; }

        public List<IntPoint> InnerAreaPts { get; set; }

        public Point2D NormalizedStartPt { get; set; }

        public Point2D NormalizedEnteringPt { get; set; }

        public Polygon2D InsidePolygon { get; set; }

        public double MaxCellPtDistanceToWall { get; set; }

        public PolyLine2D NormalizedRoomPolyline { get; set; }

        public Polygon2D RoomArea { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Steps from the zero-cell centre of the chosen frame. With a centre of (50,50), a pipe
        /// distance of 100 and w=2, h=1, the result is (250,150).
        /// </summary>
        public Point2D GetCellPtAt(int w, int h, double pipeDistance, bool normalized = true)
        {
            var pt = normalized ? ZeroCellCenterNormalized : ZeroCellCenterPt;
            return new Point2D(pt.X + w * pipeDistance, pt.Y + h * pipeDistance);
        }

        /// <summary>
        /// Always uses the real-frame centre. It returns a square of side pipeDistance + 2·offset,
        /// and a negative offset shrinks it. Corners run counterclockwise when y points up.
        /// </summary>
        public Polygon2D GetCellBox(int w, int h, double pipeDistance, double offset = 0)
        {
            var pt = new Point2D(ZeroCellCenterPt.X + w * pipeDistance, ZeroCellCenterPt.Y + h * pipeDistance);
            var halfDist = pipeDistance / 2 + offset;
            var pts = new Point2D[] { new Point2D(pt.X - halfDist, pt.Y - halfDist), new Point2D(pt.X + halfDist, pt.Y - halfDist), new Point2D(pt.X + halfDist, pt.Y + halfDist), new Point2D(pt.X - halfDist, pt.Y + halfDist) };

            return new Polygon2D(pts);
        }

        #endregion
    }

}

/*
 * Builds a grid of candidate points around a radiator's reference point, laid out in the
 * radiator's facing frame and scaled by the cell offset. The reference point, rounded to integer
 * cells, becomes the primary point, and the other grid points become secondary points.
 */
using System;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RadiatorPointSetProviderService : IRadiatorPointSetProviderService
    {
        public PointSet AreaPointSetByRadiator(RadiatorPointSetProperties psetProps, IRoomFinder roomFinder = null)
        {
            var roomResult = roomFinder?.FindRoomInPt(psetProps.RefPoint);

            var vector = psetProps.FacingDir;
            Vector2D direction;

            // A near-zero facing direction falls back to facing +Y, with the sides along +X.
            if (vector.Length < 1e-05)
            {
                vector = new Vector2D(0, 1);
                direction = new Vector2D(1, 0);
            }
            else
            {
                vector = vector.Normalize();
                // The side axis is the facing vector turned a quarter turn clockwise.
                direction = new Vector2D(vector.Y, -vector.X);
            }

            // The half-width is rounded from 0.5 + SecSize.X / 2, away from zero: SecSize.X = 4
            // gives 2.5, which rounds to 3, so columns run from -3 to 2 before the offset, six in
            // all.
            var leftBounds = (int)-Math.Round(0.5 + psetProps.SecSize.X / 2.0, 0, MidpointRounding.AwayFromZero) +
                             psetProps.SecOffset.X;
            // Negating the unshifted left edge gives the right edge, which then takes the same
            // offset; the end is exclusive.
            var rightBounds = -(leftBounds - psetProps.SecOffset.X);
            rightBounds += psetProps.SecOffset.X;

            // Rows follow the same rule along the facing axis, and the upper index is exclusive.
            int bottomBounds = (int)Math.Round(0.5 + psetProps.SecSize.Y / 2.0, 0, MidpointRounding.AwayFromZero);
            int topBounds = -bottomBounds;
            int topIndex = bottomBounds;
            topBounds += psetProps.SecOffset.Y;
            topIndex += psetProps.SecOffset.Y;

            var sideIndex = leftBounds;
            List<ProxyPoint> pts = new List<ProxyPoint>();

            for (int i = sideIndex; i < rightBounds; i++)
            {
                for (int j = topBounds; j < topIndex-0; j++)
                {
                    // Each point is RefPoint + Offset * (i * side + j * facing), on the plane z =
                    // 0.
                    Point3D pos = new Point3D(
                        psetProps.RefPoint.X + psetProps.Offset * (i * direction.X + j * vector.X),
                        psetProps.RefPoint.Y + psetProps.Offset * (i * direction.Y + j * vector.Y),
                        0);
                    pts.Add(new ProxyPoint(pos));
                }
            }
            var start = new ProxyPoint(Point2DExtensions.ToInt2(psetProps.RefPoint));
            var retVal = new PointSet(start);
            foreach (ProxyPoint point in pts)
            {
                // Only grid points that land on the same integer cell as the primary point are
                // left out.
                if (point.Int2.X != start.Int2.X || point.Int2.Y != start.Int2.Y)
                {
                    retVal.SecondaryPoints.Add(point);
                }
            }
            return retVal;
        }
    }
}

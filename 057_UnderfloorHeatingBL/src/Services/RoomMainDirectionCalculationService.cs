using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public partial class RoomMainDirectionCalculationService : IRoomMainDirectionCalculationService
    {
        /// <summary>
        /// The direction of the room's longest edge, folded into [-45, 45) degrees, so a room
        /// drawn along the axes gives 0.
        /// </summary>
        public double GetRoomAngleDegrees(Polygon2D roomShape)
        {
            LineSegment2D longest = default;
            foreach (var edge in roomShape.Edges)
            {
                if (edge.Length > longest.Length) longest = edge;
            }

            if (longest.Length <= 0) return 0;
            var degrees = longest.Direction.SignedAngleTo(Vector2D.XAxis, clockWise: true).Degrees % 90;
            if (degrees >= 45) degrees -= 90;
            if (degrees < -45) degrees += 90;
            return degrees;
        }
    }
}

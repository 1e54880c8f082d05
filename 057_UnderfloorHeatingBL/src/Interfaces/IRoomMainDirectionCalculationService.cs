/*
 * Computes the main angle of a room polygon, in degrees.
 */
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoomMainDirectionCalculationService
    {
        double GetRoomAngleDegrees(Polygon2D roomShape);
    }
}

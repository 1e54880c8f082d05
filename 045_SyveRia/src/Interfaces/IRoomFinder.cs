/*
 * Finds the room that contains a 2D point, optionally allowing a given outside distance.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface IRoomFinder
    {
        AutoRouterRoom FindRoomInPt(Point2D point, double? allowedOutsideDistance = null);
    }
}

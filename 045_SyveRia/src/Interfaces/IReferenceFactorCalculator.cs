using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Weights a step by distance to the goal and any reference wall.
    /// </summary>
    public interface IReferenceFactorCalculator
    {
        /// <summary>
        ///      Calculates the factor by how much distance to next destinaton/device/target location
        ///      affects the final factor.
        ///      If following reference wall, then aim is to route straight from reference wall, too.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="to"></param>
        /// <param name="tolerance"></param>
        /// <param name="roomFinder"></param>
        /// <param name="distanceFromGoals"></param>
        /// <returns></returns>
        double GetReferencePathFactor(McRoutingOptions options, Point3<int> to, double tolerance, IRoomFinder roomFinder, double distanceFromGoals = 1e6);
    }
}

/*
 * Treats an obstacle as a wall only when its type is OuterWall, InnerWall or InnerStructuralWall,
 * checking those members rather than the name text.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class ObstacleExtensions
    {
        public static bool IsWall(this IObstacle obs)
        {
            return obs.Type == Enums.ObstacleType.OuterWall || obs.Type == Enums.ObstacleType.InnerWall || obs.Type == Enums.ObstacleType.InnerStructuralWall;
        }
    }
}

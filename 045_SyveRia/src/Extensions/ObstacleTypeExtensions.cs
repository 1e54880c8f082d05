using SyveRia.Enums;

namespace SyveRia.Extensions
{
    public static class ObstacleTypeExtensions
    {
        /// <summary>Walls of any kind, inner or external.</summary>
        public static bool IsWall(this ObstacleType type) =>
            type == ObstacleType.Wall || type == ObstacleType.ExternalWall || type == ObstacleType.WallObstacle;
    }
}

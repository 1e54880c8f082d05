using System;

namespace SyveRia.Enums
{
    /// <summary>
    /// What lies next to a cell of the room-fill grid.
    /// </summary>
    [Flags]
    public enum CellPosition
    {
        Normal = 0,
        FREE = Normal,
        NearWall = 1,
        NEAR_WALL = NearWall,
        NearExternalWall = 2,
        NEAR_EXTERNALWALL = NearExternalWall,
        NearObstacle = 4,
        NEAR_OBSTACLE = NearObstacle,
        NearPath = 8,
        ALONG_PATH = NearPath,
        InExtendedExternalWallArea = 16,
        IS_IN_EXTENDED_EXTERNALWALL = InExtendedExternalWallArea,
        ON_PATH = 32,
    }
}

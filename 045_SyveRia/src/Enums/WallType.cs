/*
 * Wall filters. Any and any are aliases of All, Wall of Internal, and ExternalWall of External.
 */
namespace SyveRia.Enums
{
    public enum WallType
    {
        All,
        Internal,
        External,
        Any = All,
        any = All,
        Wall = Internal,
        ExternalWall = External,
        THICK,
    }
}

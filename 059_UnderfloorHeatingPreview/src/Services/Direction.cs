/*
 * Left or Right result of IRoomGeometryService.GetDirectionFromWallDirection.
 */
namespace UnderfloorHeating.Preview.Services
{
    public enum Direction
    {
        Left,
        Right,
    }
}

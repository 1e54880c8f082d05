/*
 * Kinds of stretch segment: a U-turn, or one that runs along a wall.
 */
namespace UnderfloorHeating.BL.Models
{
    public enum StretchSegmentType
    {
        UTurn = 0,
        AlongWall = 1,
    }
}

/*
 * Two kinds of stretch: a U-turn or a run along a wall.
 */
namespace UfhRoute2DViewer.Models
{
    public enum StretchSegmentType
    {
        UTurn,
        AlongWall
    }
}

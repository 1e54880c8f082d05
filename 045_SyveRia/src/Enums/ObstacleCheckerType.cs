/*
 * Selects how obstacles are matched against a grid cell: by point, polygon, both, or none.
 */
namespace SyveRia.Enums
{
    public enum ObstacleCheckerType
    {
        ByBothPointAndPolygon,
        ByPolygonIntersect,
        ByPointInsidePolygon,
        Standard = ByBothPointAndPolygon,
        FromSpace = ByBothPointAndPolygon,
        Polygon = ByPolygonIntersect,
        StraightLinePathChecker = ByPointInsidePolygon,
        /// <summary>
        /// None gets value 3, one past the alias before it.
        /// </summary>
        None,
    }
}

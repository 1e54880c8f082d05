/*
 * How path following weighs candidate cells. NONE and FAR are aliases of Equal and PreferFarthest.
 */
namespace SyveRia.Enums
{
    public enum PathFollowCellPreference
    {
        Equal,
        PreferNearest,
        PreferFarthest,
        NONE = Equal,
        FAR = PreferFarthest,
        /// <summary>
        /// Takes value 3, after PreferFarthest's 2.
        /// </summary>
        AvoidPathCells,
    }
}

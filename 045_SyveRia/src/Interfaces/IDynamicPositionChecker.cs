using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Rejects positions that have a wall within 1.2 m.
    /// </summary>
    public interface IDynamicPositionChecker
    {
        /// <summary>
        ///      Check does the position have any walls near within 1.2m.
        /// </summary>
        /// <param name="position">Position to be checked.</param>
        /// <param name="space">Space of relevant positions.</param>
        /// <returns></returns>
        bool IsPositionPossible(Point3<int> position, AutoRouterSpace space);
    }
}

using SyveRia.Models.Geometry;
using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Builds a parallel line of grid points beside a reference path.
    /// </summary>
    public interface IAdjacentRoutePointProviderService
    {
        /// <summary>
        ///      Returns list of points that are near to the ref points.
        ///      They will be points in the direction dist to right from ref points.
        /// </summary>
        /// <param name="refPoints"></param>
        /// <param name="refDetailPoints">
        ///      Detailed path points - used for direction calculations.
        ///      These will be (basically) the equivalent points to <paramref name="refPoints"></paramref>.
        ///      Must be the same size.
        ///      Param optional, points are not added to the output. (Meant for tracking changes made to path
        ///       to go around obstacles... just currently not used in any of the implementations)
        /// </param>
        /// <param name="dist"></param>
        /// <returns></returns>
        List<Int2> GetAdjacentPoints(List<Int2> refPoints, List<Int2> refDetailPoints, bool onLeft, double dist);
    }
}

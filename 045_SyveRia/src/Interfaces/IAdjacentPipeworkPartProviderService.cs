using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Builds parts running parallel to given parts at a lateral offset.
    /// </summary>
    public interface IAdjacentPipeworkPartProviderService
    {
        /// <summary>
        ///      Returns list of points that are near to the ref points.
        ///      They will be points in the direction dist to right from ref points.
        /// </summary>
        /// <param name="refPoints"></param>
        /// <param name="onLeft"></param>
        /// <param name="dist"></param>
        /// <returns></returns>
        List<IPipeworkPart> GetAdjacentParts(List<IPipeworkPart> refPoints, bool onLeft, double dist);
    }
}

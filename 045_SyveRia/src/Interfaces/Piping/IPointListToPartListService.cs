/*
 * Converts a sequence of 3D route points into a list of pipework parts.
 */
using System.Collections.Generic;

using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces.Piping
{
    public interface IPointListToPartListService
    {
        List<IPipeworkPart> GetPipeParts(IEnumerable<Point3<double>> pathPts);
    }
}

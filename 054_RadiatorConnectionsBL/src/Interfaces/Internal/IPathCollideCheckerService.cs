/*
 * Declares a boolean test of whether two lists of double-precision 2D points collide in the plane.
 */
using SyveRia.Models.Geometry;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IPathCollideCheckerService
    {
        bool DoPathsCollide2D(List<Point2<double>> path1, List<Point2<double>> path2);
    }
}

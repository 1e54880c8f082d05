/*
 * Joins two point routes into a single point list.
 */
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouteCombiner
    {

        List<Point2D> CombineRoutes(List<Point2D> route1, List<Point2D> route2);
    }
}

/*
 * Turns a middle route into a double-pipe route and returns an int marking where supply changes to
 * return.
 */
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IDoublePipeRoutingManager
    {
        (List<Point2D> route, int supplyVsReturnChangePoint) GetAsDoublePipeRoute(List<Point2D> middleRoute, double pipeDistance, bool supplyIsOnLeft);
    }
}

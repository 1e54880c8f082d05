/*
 * Turns a centre-line route into one double-pipe path. The centre line is offset by a quarter of
 * pipeDistance with opposite signs, the supply copy is walked forward and then the return copy
 * backwards, and the index where the two meet is reported.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class DoublePipeRoutingManager : IDoublePipeRoutingManager
    {
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public DoublePipeRoutingManager(IPolyline2DOffsetter polyline2DOffsetter)
        {
            _polyline2DOffsetter = polyline2DOffsetter;
        }


        public (List<Point2D> route, int supplyVsReturnChangePoint) GetAsDoublePipeRoute(List<Point2D> middleRoute,
            double pipeDistance, bool supplyIsOnLeft)
        {
            // supplyIsOnLeft only swaps which copy gets the positive offset.
            double offsetBySupply = (supplyIsOnLeft ? 1 : -1) * pipeDistance / 4.0;
            double offsetByReturn = (supplyIsOnLeft ? -1 : 1) * pipeDistance / 4.0;
            var supplyRoute = _polyline2DOffsetter.OffsetPolyline2D(middleRoute, offsetBySupply);
            var returnRoute = _polyline2DOffsetter.OffsetPolyline2D(middleRoute, offsetByReturn);
            //Connect return route to supply route
            supplyRoute.Add(returnRoute.Last());

            // Skip(1) drops the return copy's last point, since it was already appended as the
            // junction, so it appears once at index supplyVsReturnChangePoint.
            return (route: supplyRoute.Concat(Enumerable.Reverse(returnRoute).Skip(1)).ToList(), supplyVsReturnChangePoint: supplyRoute.Count - 1);
        }
    }
}

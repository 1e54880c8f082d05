namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;

    public interface IUnderfloorRouteAdjuster
    {
        /// <summary>
        /// Adjusts all the point in the route to inner edge of the room so drawing becomes nicer as each route segment offsetted may need to be expanded separately. Because of that offset point may be multiple.
        /// </summary>
        /// <param name="route">2d point structure by double representing the pipe route.</param>
        /// <param name="roomInnerArea">Room Cell area information that we infer.</param>
        /// <param name="pipeDistance">Distance between pipes.</param>
        /// <returns>Rectified route.</returns>
        List<Point2D> AdjustRouteToInnerEdges(List<Point2D> route, Polygon2D roomInnerArea, double pipeDistance);
    }
}

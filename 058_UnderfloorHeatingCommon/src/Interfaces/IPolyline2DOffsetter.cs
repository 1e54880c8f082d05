/*
 * Offsets a polyline, given either as points with an absolute offset or as grid cells with an
 * offset multiplier.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Models.Grid;

    public interface IPolyline2DOffsetter
    {
        List<Point2D> OffsetPolyline2D(List<Point2D> polyLine, double offset);

        List<Point2D> OffsetPolyline2D(List<GridCell> polyLine, double offsetMultiplyer);
    }
}

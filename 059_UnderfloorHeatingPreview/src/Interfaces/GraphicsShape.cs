/*
 * Plain data holder for one drawable shape: its kind, its ordered outline points, a thickness, a
 * fill colour and _strock_color.
 */
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;

namespace UnderfloorHeating.Preview.Interfaces
{
    public class GraphicsShape
    {
        public GraphicsShapeType _shapeType;
        public List<Point2D> _shapePoints = new List<Point2D>();
        public int _thickness;
        public InternalColor _fill_color;
        public InternalColor _strock_color;
    }
}

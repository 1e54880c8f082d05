/*
 * The kinds of shape a GraphicsShape can record in its _shapeType field.
 */
namespace UnderfloorHeating.Preview.Interfaces
{
    public enum GraphicsShapeType
    {
        Line,
        FilledPolygon,
        FilledEllipse,
        Polygon,
        FilledPath,
        LinePath
    }
}

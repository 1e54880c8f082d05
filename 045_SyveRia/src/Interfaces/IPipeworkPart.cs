/*
 * One piece of a pipework route, with settable start and end points, a read-only unit direction
 * and a part kind.
 */
using MathNet.Spatial.Euclidean;

using SyveRia.Enums;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    public interface IPipeworkPart
    {
        Point3<double> StartPoint { get; set; }
        Point3<double> EndPoint { get; set; }
        UnitVector3D Direction { get; }
        PipeworkPartType Type { get; }
    }
}

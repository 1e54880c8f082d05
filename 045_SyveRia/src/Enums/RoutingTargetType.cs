/*
 * Kinds of routing target. Start is an alias of StartPoint at 0, which is also the default value.
 */
namespace SyveRia.Enums
{
    public enum RoutingTargetType
    {
        StartPoint,
        EndPoint,
        Device,
        Any,
        None,
        Other,
        Point,
        Spot,
        Connection,
        Branch,
        Radiator,
        HeatSource,
        Start = StartPoint,
    }
}

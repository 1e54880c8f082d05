namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// None means no side was resolved.
    /// </summary>
    public enum ReturnRoutePosition
    {
        None,

        OnLeft,

        OnRight,
    }
}

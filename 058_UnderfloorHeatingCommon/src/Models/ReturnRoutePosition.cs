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

        /// <summary>
        /// The return runs as a route of its own beside the supply.
        /// </summary>
        OnSide,

        Left = OnLeft,

        Right = OnRight,
    }
}

using System;

namespace BelviLix.AutoDesign.Models.Enums
{
    /// <summary>
    /// Values are powers of two, so a route can carry several kinds at once; None is 0.
    /// </summary>
    [Flags]
    public enum RouteType
    {
        /// <summary>
        /// None is the empty set: combining it with any flag leaves that flag unchanged.
        /// </summary>
        None = 0,
        Main = 1,
        Branch = 2,
        ConnectionBranch = 4,
        Circuit = 8
    }
}

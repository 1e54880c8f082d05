using System;

namespace SyveRia.Enums
{
    /// <summary>
    /// Flags: values are powers of two so route kinds can be combined, e.g. MainRoute | BranchRoute
    /// is 3.
    /// </summary>
    [Flags]
    public enum RouteType
    {
        None = 0,
        MainRoute = 1,
        BranchRoute = 2,
        ConnectionBranchRoute = 4,
    }
}

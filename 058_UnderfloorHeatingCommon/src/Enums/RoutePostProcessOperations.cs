/*
 * Flag set of route post-processing steps; the alias members reuse the same bits, and Defaults
 * turns both steps on.
 */
namespace UnderfloorHeating.Common.Enums
{
    using System;

    [Flags]
    public enum RoutePostProcessOperations
    {
        None = 0,
        ZigZagRemoval = 1 << 0,
        NextToWallStretching = 1 << 1,
        RemoveZigZagPatterns = ZigZagRemoval,
        FixWallDistances = NextToWallStretching,
        Defaults = ZigZagRemoval | NextToWallStretching,
    }
}

/*
 * Bit flags describing a route. Each member is its own power of two, so values combine, for
 * example MainRoute | Rigid = 9.
 */
using System;

namespace SyveRia.Enums
{
    [Flags]
    public enum RouteType
    {
        /// <summary>
        /// Because None is 0, HasFlag(None) returns true for any value.
        /// </summary>
        None = 0,
        MainRoute = 1,
        BranchRoute = 2,
        ConnectionBranchRoute = 4,
        Rigid = 8,
        Flexible = 16,
        Hose = 32,
        InsideApartment = 64,
        OutsideOnly = 128,
        IndoorUnits = 256,
        OutdoorUnits = 512,
        NoEntryOrForcedHorizontal = 1024,
        StraightRoute = 2048,
        McRouteFaster = 4096,
        FullRoute = 8192,
    }
}

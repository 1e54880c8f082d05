/*
 * Bit flags for route kinds that can be combined; 32 is unassigned, and Main | Rigid, for example,
 * is 257.
 */
using System;

namespace BelviLix.AutoDesign.Models.Enums
{
    [Flags]
    public enum RouteType
    {
        /// <summary>
        /// HasFlag(None) is true for every value, so test for None with == instead.
        /// </summary>
        None = 0,
        Main = 1,
        Branch = 2,
        ConnectionBranch = 4,
        Circuit = 8,
        Freespace = 16,
        Wall = 64,
        FitObstacle = 128,
        Rigid = 256,
        Flexible = 512,
        Hose = 1024,
        Connection = 2048,
        MainSupply = 4096,
        MainReturn = 8192,
        Supply = 16384,
        InstallationNetwork = 32768,
        InstallationNetworkBranch = 65536,
        Radiator = 131072
    }
}

/*
 * Turns an auto-design connection point into a legacy TerminalConnection, converting direction and
 * position to Point3D and taking only the X component of the point's size as the connection size.
 */
using SyveRia.Adapter.Extensions.Legacy;
using SyveRia.Models;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using IConnectionPoint = BelviLix.AutoDesign.Models.Interfaces.Data.Result.IConnectionPoint;
using DefaultValues = SyveRia.Adapter.DefaultValues;

namespace SyveRia.Adapter.Extensions.MAD.Data.Parameter;

public static class ConnectionPointExtensions
{
    /// <summary>
    /// Flow is not read from the connection point; every result gets the same default flow
    /// constant.
    /// </summary>
    public static TerminalConnection ToLegacyConnection(this IConnectionPoint cp) => new()
    {
        Direction = cp.Direction.ToPoint3D(),
        Position = cp.Position.ToPoint3D(),
        Flow = DefaultValues.RadiatorConnection.defaultFlow,
        Size = cp.Size.X
    };
}

/*
 * A route point that also carries a ConnectionType.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IConnectionPoint : IRoutePoint
    {
        ConnectionType Type { get; }
    }
}

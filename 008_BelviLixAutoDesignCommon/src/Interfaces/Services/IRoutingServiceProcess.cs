/*
 * A process that also exposes its connection info and is disposable.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IRoutingServiceProcess : IProcess, IDisposable
    {
        RoutingServiceConnectionInfo ConnectionInfo { get; }
    }
}

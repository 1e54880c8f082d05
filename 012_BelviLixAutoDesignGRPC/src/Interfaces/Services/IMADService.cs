using BelviLix.AutoDesign.GRPC.Models.Events;
using System;

namespace BelviLix.AutoDesign.GRPC.Interfaces.Services
{
    /// <summary>
    /// Handshake and method calls reach subscribers through these events.
    /// </summary>
    public interface IMADService
    {
        /// <summary>
        /// Occurs when a Handshake operation is invoked.
        /// </summary>
        event EventHandler<MADGRPCHandshakeArgs> OnHandshake;

        /// <summary>
        /// Occurs when a MethodInvoke operation is invoked.
        /// </summary>
        event EventHandler<MADGRPCMethodInvokeArgs> OnMethodInvoke;
    }
}

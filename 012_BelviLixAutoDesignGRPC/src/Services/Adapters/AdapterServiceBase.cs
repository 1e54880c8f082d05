/*
 * Keeps the app-service container and the gRPC client version for derived adapters, throwing
 * ArgumentNullException if either is null. The app version, the session GUID and their string
 * forms are read from the runtime again on every access, not cached.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BelviLix.AutoDesign.GRPC.Services.Adapters
{
    internal abstract class AdapterServiceBase
    {
        internal AdapterServiceBase(
            [NotNull] IAppServices services,
            [NotNull] Version madgrpcClientVersion)
        {
            Services = services ?? throw new ArgumentNullException(nameof(services));
            GRPCClientVersion = madgrpcClientVersion ?? throw new ArgumentNullException(nameof(madgrpcClientVersion));
        }

        [NotNull] protected IAppServices Services { get; }
        [NotNull] protected Version GRPCClientVersion { get; }

        [NotNull]
        protected Version Version => Services.Runtime.CurrentApp.Version;

        [NotNull]
        protected string VersionStr => Version.ToString();

        protected Guid SessionGuid => Services.Runtime.SessionGuid;

        [NotNull]
        protected string SessionGuidStr => SessionGuid.ToString("D").ToUpper();
    }
}

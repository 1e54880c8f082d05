/*
 * Telemetry settings: the error level needed to send, a hashed user id, client credentials, an
 * encryption secret with its hash, the target environment and endpoint, buffering limits, and
 * switches per telemetry kind. Through its base interface it also receives online configuration
 * updates.
 */
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface ITelemetryConfigurationService : IConfigWithOnlineUpdateSupport
    {
        ErrorLevel ErrorTelemetryLevelRequirement { get; }

        string BelviLixUserIdHash { get; }

        string ClientId { get; }
        string ClientSecret { get; }

        string CrypterSecret { get; }
        string CrypterSecretHash { get; }

        CloudEnvironment Environment { get; }
        string Endpoint { get; }
        /// <summary>
        /// The buffer size counts events; the timeout is in seconds.
        /// </summary>
        int TelemetryEventBufferSize { get; }
        int TelemetryBufferTimeoutSeconds { get; }

        bool IsTelemetryEnabled { get; }
        bool IsTelemetryEnabledByDefault { get; }
        bool IsErrorTelemetryEnabled { get; }
        bool IsFeatureTelemetryEnabled { get; }
        bool IsEventTelemetryEnabled { get; }
    }
}

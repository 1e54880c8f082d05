/*
 * Root of configuration access. It exposes the endpoint, telemetry, feedback, UI and feature
 * sections, reports initialization and registry access, and raises an update event.
 */
using BelviLix.AutoDesign.Common.Models.Configuration.Args;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    /// <summary>
    /// Also used by the online configuration service's update event.
    /// </summary>
    public delegate void ConfigurationUpdatedHandler(object sender, ConfigurationUpdatedArgs args);

    public interface IConfigurationService
    {
        bool IsInitialized { get; }
        bool HasRegistryAccess { get; }

        IEndpointConfigurationService Endpoints { get; }
        ITelemetryConfigurationService Telemetry { get; }
        IFeedbackConfigurationService Feedback { get; }
        IUIConfigurationService UI { get; }
        IFeatureConfigurationService Features { get; }

        event ConfigurationUpdatedHandler OnConfigurationUpdated;
    }
}

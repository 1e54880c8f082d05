/*
 * Works out what the telemetry client needs: whether telemetry and each category of it is switched
 * on, the error level it requires, where events are posted, buffering limits, and the credentials
 * and encryption key to use. As with the feedback settings, switches come from the online
 * configuration once one has been applied and from the default otherwise, and they must also be
 * enabled in the registry. Credentials are read from the secret store by fixed id and key pairs on
 * every access. OnOnlineConfigurationUpdated replaces the online telemetry section when the cloud
 * sends a changed one.
 */
using System;
using System.Text;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;

#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    internal class TelemetryConfigurationService : ITelemetryConfigurationService, IConfigWithOnlineUpdateSupport
    {
        private IEndpointConfigurationService Endpoints { get; }
        private IRegistryService Registry { get; }
        private ISecretService Secrets { get; }
        public IRuntimeService Runtime { get; }
        private IMADEqualityComparer Comparer { get; }
        private IHashCalculationService Hashing { get; }

        /// <summary>
        /// Passed through from the runtime service on each read; this class neither computes nor
        /// stores the hash.
        /// </summary>
        public string BelviLixUserIdHash => Runtime.BelviLixUserIdHash;

        private string TelemetryClientId_StoredSecretId { get; } = "SATELEMCID";
        private string TelemetryClientId_StoredSecretKey => "F84C2AFD-3BBE-4A8E-B10F-9B090F0FC970";
        /// <summary>
        /// Looked up again on every read with this id and key pair, and null if the secret service
        /// is absent. The client secret lookup below works the same way.
        /// </summary>
        private ClientSecret TelemetryClientId_StoredSecret => Secrets?.GetSecret(TelemetryClientId_StoredSecretId, TelemetryClientId_StoredSecretKey);
        public string ClientId => TelemetryClientId_StoredSecret.Secret;

        private string TelemetryClientSecret_StoredSecretId { get; } = "SATELEMCSEC";
        private string TelemetryClientSecret_StoredSecretKey => "FC7F36CE-0982-43E9-8713-CF1CA22B96C8";
        private ClientSecret TelemetryClientSecret_StoredSecret => Secrets?.GetSecret(TelemetryClientSecret_StoredSecretId, TelemetryClientSecret_StoredSecretKey);
        public string ClientSecret => TelemetryClientSecret_StoredSecret.Secret;

        private string TelemetryCrypter_StoredSecretId { get; } = "SATELEMCRYPT";
        private string TelemetryCrypter_StoredSecretKey { get; } = "F12E8FE0-2967-4AD1-BB39-33B593B1A663";
        private ClientSecret TelemetryCrypter_StoredSecret => Secrets?.GetSecret(TelemetryCrypter_StoredSecretId, TelemetryCrypter_StoredSecretKey);
        public string CrypterSecret
        {
            get
            {
                // The stored value is Base64 text, and its decoded bytes are read as UTF-8. A null
                // or empty value returns null, and invalid Base64 throws FormatException.
                var secret = TelemetryCrypter_StoredSecret?.Secret;
                if (string.IsNullOrEmpty(secret)) return null;
                var secretBytes = Convert.FromBase64String(secret);
                return Encoding.UTF8.GetString(secretBytes);
            }
        }
        public string CrypterSecretHash
        {
            get
            {
                // Hashes the Base64 text exactly as it comes from the secret store, not the
                // decoded string that CrypterSecret returns.
                var secret = TelemetryCrypter_StoredSecret?.Secret;
                if (string.IsNullOrEmpty(secret)) return null;
                return Hashing.CalculateSHA256Hash(secret);
            }
        }
        public CloudEnvironment Environment => ActiveConfiguration.Environment;

        private string DefaultEndpoint { get; }

        /// <summary>
        /// The configuration's own key is used when set. When it is null, the enum member's name,
        /// "TelemetryAPI", becomes the lookup key.
        /// </summary>
        private string EndpointKey => ActiveConfiguration?.EndpointKey ?? Enums.Endpoint.TelemetryAPI.ToString();

        /// <summary>
        /// Fixed at 10 events and 60 seconds. Neither has a setter, and neither is taken from the
        /// active configuration.
        /// </summary>
        public int TelemetryEventBufferSize { get; } = 10;
        public int TelemetryBufferTimeoutSeconds { get; } = 60;
        /// <summary>
        /// The endpoint service is asked with the resolved key. DefaultEndpoint is used when the
        /// service is absent or has no URL for that key.
        /// </summary>
        public string EndpointBase => Endpoints?.GetUrl(EndpointKey) ?? DefaultEndpoint;
        /// <summary>
        /// Trailing slashes are removed before the path is added, so a base of "telemetry/" or
        /// "telemetry" gives "telemetry/api/Events".
        /// </summary>
        public string Endpoint => EndpointBase.TrimEnd('/') + "/api/Events";

        public MADTelemetryConfiguration DefaultConfiguration { get; set; } = new MADTelemetryConfiguration();
        public MADTelemetryConfiguration OnlineConfiguration { get; set; }
        /// <summary>
        /// The online section wins once an update has set it; a null one falls back to the default
        /// instance created above.
        /// </summary>
        public MADTelemetryConfiguration ActiveConfiguration => OnlineConfiguration ?? DefaultConfiguration;
        /// <summary>
        /// Read from the active configuration on every access, so an applied online update changes
        /// the required level immediately.
        /// </summary>
        public ErrorLevel ErrorTelemetryLevelRequirement => ActiveConfiguration.ErrorLevel;

        /// <summary>
        /// Configuration and registry must both allow telemetry. EnableTelemetry true with the
        /// registry flag false gives false, and the error, feature and event switches below then
        /// read false too.
        /// </summary>
        public bool IsTelemetryEnabled => IsTelemetryEnabledInConfig && IsTelemetryEnabledInRegistry;
        public bool IsTelemetryEnabledInRegistry => Registry.TelemetryEnabled;
        /// <summary>
        /// Unlike the feedback check, this does not require an endpoint to be present.
        /// </summary>
        public bool IsTelemetryEnabledInConfig => ActiveConfiguration.EnableTelemetry;

        public bool IsErrorTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableErrorTelemetry;
        public bool IsFeatureTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableFeatureTelemetry;
        public bool IsEventTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableEventTelemetry;

        public TelemetryConfigurationService(
            IEndpointConfigurationService endpoints,
            IRegistryService registry,
            ISecretService secrets,
            IRuntimeService runtime,
            IMADEqualityComparer comparer,
            IHashCalculationService hashing)
        {
            Endpoints = endpoints;
            Registry = registry;
            Secrets = secrets;
            Runtime = runtime;
            Comparer = comparer;
            Hashing = hashing;
        }

        /// <summary>
        /// Indicates that cloud configuration has been updated
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Event args</param>
        public void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
        {
            // Only a null args object is rejected; a null Telemetry section inside it is accepted.
            if (args == null)
                throw new ArgumentNullException(nameof(args));
            // When the injected comparer finds the incoming section equal to the current one, the
            // existing instance is kept.
            if (Comparer.Equals(OnlineConfiguration, args.NewConfiguration.Telemetry)) return;
            // A null incoming section is stored too, which sends ActiveConfiguration back to
            // DefaultConfiguration.
            OnlineConfiguration = args.NewConfiguration.Telemetry;
        }
    }
}
#pragma warning restore CS1591

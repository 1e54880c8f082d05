/*
 * Resolves telemetry settings by layering an online MADTelemetryConfiguration, received through
 * OnOnlineConfigurationUpdated, over a lazily created default, then combining it with registry
 * switches. The events endpoint is built from a base URL, looked up by the active configuration's
 * endpoint key. Client credentials and the crypter secret are read from the secret service on
 * every access, using fixed id and key pairs. The error, feature and event flags each require
 * IsTelemetryEnabled, which needs both the active configuration and the registry to allow
 * telemetry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;

namespace BelviLix.AutoDesign.Common.Services.Configuration;

public class TelemetryConfigurationService : ITelemetryConfigurationService, IConfigWithOnlineUpdateSupport
{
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
    /// Each id here pairs with a key property below, and both go unchanged to Secrets.GetSecret.
    /// </summary>
    private string TelemetryClientId_StoredSecretId { get; } = "SATELEMCID";

    private string TelemetryClientSecret_StoredSecretId { get; } = "SATELEMCSEC";

    private string TelemetryCrypter_StoredSecretId { get; } = "SATELEMCRYPT";
    private string TelemetryCrypter_StoredSecretKey { get; } = "<TELEMETRY_CRYPTER_SECRET_KEY>";

    /// <summary>
    /// These are fixed values, exposed read-only, and nothing in this class changes them.
    /// </summary>
    public int TelemetryEventBufferSize { get; } = 10;
    public int TelemetryBufferTimeoutSeconds { get; } = 60;

    /// <summary>
    /// Used for DefaultConfiguration on its first access and for every registry read. A change
    /// after that first access reaches only the registry default.
    /// </summary>
    public bool IsTelemetryEnabledByDefault { get; set; } = true;

    private IEndpointConfigurationService Endpoints { get; }
    private IRegistryService Registry { get; }
    private ISecretService Secrets { get; }
    public IRuntimeService Runtime { get; }
    private IMADEqualityComparer Comparer { get; }
    private IHashCalculationService Hashing { get; }

    public string BelviLixUserIdHash => Runtime.BelviLixUserIdHash;

    private string TelemetryClientId_StoredSecretKey => "<TELEMETRY_CLIENT_ID_SECRET_KEY>";

    private ClientSecret TelemetryClientId_StoredSecret => Secrets?.GetSecret(TelemetryClientId_StoredSecretId, TelemetryClientId_StoredSecretKey);

    /// <summary>
    /// Read fresh from the secret service on each access, with no caching.
    /// </summary>
    public string ClientId => TelemetryClientId_StoredSecret.Secret;

    private string TelemetryClientSecret_StoredSecretKey => "<TELEMETRY_CLIENT_SECRET_SECRET_KEY>";

    private ClientSecret TelemetryClientSecret_StoredSecret => Secrets?.GetSecret(TelemetryClientSecret_StoredSecretId, TelemetryClientSecret_StoredSecretKey);

    public string ClientSecret => TelemetryClientSecret_StoredSecret.Secret;

    private ClientSecret TelemetryCrypter_StoredSecret => Secrets?.GetSecret(TelemetryCrypter_StoredSecretId, TelemetryCrypter_StoredSecretKey);

    public string CrypterSecret
    {
        get
        {
            string storedSecret = TelemetryCrypter_StoredSecret?.Secret;
            if (string.IsNullOrEmpty(storedSecret)) { return null; }
            // The Base64 text is decoded to bytes and read as UTF-8. Invalid Base64 makes
            // Convert.FromBase64String throw FormatException.
            byte[] secret = Convert.FromBase64String(storedSecret);
            return Encoding.UTF8.GetString(secret);
        }
    }

    public string CrypterSecretHash
    {
        get
        {
            string storedSecret = TelemetryCrypter_StoredSecret?.Secret;
            if (string.IsNullOrEmpty(storedSecret)) { return null; }
            // Hashes the stored Base64 text itself, not the decoded CrypterSecret, so this value
            // differs from a SHA-256 of CrypterSecret.
            return Hashing.CalculateSHA256Hash(storedSecret);
        }
    }

    public CloudEnvironment Environment => ActiveConfiguration.Environment;

    private string DefaultEndpoint { get; }
    /// <summary>
    /// When the active configuration has no EndpointKey, the name of the TelemetryAPI enum member
    /// is used as the lookup key.
    /// </summary>
    private string EndpointKey => ActiveConfiguration?.EndpointKey ?? BelviLix.AutoDesign.Common.Enums.Endpoint.TelemetryAPI.ToString();

    /// <summary>
    /// Falls back to DefaultEndpoint when no endpoint service is injected or when it returns null
    /// for the key.
    /// </summary>
    public string EndpointBase => Endpoints?.GetUrl(EndpointKey) ?? DefaultEndpoint;
    /// <summary>
    /// Example: a base of "x/" or "x" gives "x/api/Events".
    /// </summary>
    public string Endpoint => EndpointBase.TrimEnd('/') + "/api/Events";

    private MADTelemetryConfiguration defaultConfiguration;
    public MADTelemetryConfiguration DefaultConfiguration
    {
        get
        {
            if (defaultConfiguration == null) { defaultConfiguration = new MADTelemetryConfiguration(IsTelemetryEnabledByDefault); }
            return defaultConfiguration;
        }
    }
    public MADTelemetryConfiguration OnlineConfiguration { get; set; }
    public MADTelemetryConfiguration ActiveConfiguration => OnlineConfiguration ?? DefaultConfiguration;

    public ErrorLevel ErrorTelemetryLevelRequirement => ActiveConfiguration.ErrorLevel;

    /// <summary>
    /// Unlike feedback, no endpoint check takes part here. The registry side requires the
    /// current-user telemetry switch, which defaults to on, plus both the user and machine
    /// TelemetryEnabled bits, which default to IsTelemetryEnabledByDefault when unreadable.
    /// </summary>
    public bool IsTelemetryEnabled => IsTelemetryEnabledInConfig && IsTelemetryEnabledInRegistry;
    public bool IsTelemetryEnabledInRegistry => Registry.ReadTelemetryEnabled(IsTelemetryEnabledByDefault);
    public bool IsTelemetryEnabledInConfig => ActiveConfiguration.EnableTelemetry;
    public bool IsErrorTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableErrorTelemetry;
    public bool IsFeatureTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableFeatureTelemetry;
    public bool IsEventTelemetryEnabled => IsTelemetryEnabled && ActiveConfiguration.EnableEventTelemetry;

    public void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
    {
        _ = args ?? throw new ArgumentNullException(nameof(args));
        // Follows the same replace-unless-equal rule as the feedback service, and a null Telemetry
        // section reverts ActiveConfiguration to the default.
        if (Comparer.Equals(OnlineConfiguration, args.NewConfiguration.Telemetry)) { return; }
        OnlineConfiguration = args.NewConfiguration.Telemetry;
    }
}

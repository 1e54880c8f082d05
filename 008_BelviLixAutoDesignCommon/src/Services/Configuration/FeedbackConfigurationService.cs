/*
 * Resolves feedback settings by layering an online MADFeedbackConfiguration, received through
 * OnOnlineConfigurationUpdated, over a lazily built default, and combining it with registry
 * switches and the resolved endpoint. Endpoint URLs come from the endpoint service when one is
 * injected. Client credentials, HMAC values and the crypter secret are fetched from the secret
 * service on each read, using fixed id and key pairs. Every per-kind flag depends on
 * IsFeedbackEnabled, so a feedback kind is on only when the active configuration, a non-empty
 * Endpoint and the registry all allow it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Models.Configuration.Online;

namespace BelviLix.AutoDesign.Common.Services.Configuration;

public class FeedbackConfigurationService : IFeedbackConfigurationService, IConfigWithOnlineUpdateSupport
{
    public FeedbackConfigurationService(
        IEndpointConfigurationService endpoints, 
        IRegistryService registry,  
        ISecretService secrets, 
        IMADEqualityComparer comparer,
        IHashCalculationService hashing)
    {
        Endpoints = endpoints;
        Registry = registry;
        Secrets = secrets;
        Comparer = comparer;
        Hashing = hashing;
    }

    /// <summary>
    /// Each id and key pair below is passed unchanged to Secrets.GetSecret by the matching
    /// stored-secret property, so changing either value changes which secret is looked up.
    /// </summary>
    private string FeedbackCrypter_StoredSecretId { get; } = "MLFEEDBACKASYMPUB";
    private string FeedbackCrypter_StoredSecretKey { get; } = "<FEEDBACK_CRYPTER_SECRET_KEY>";

    private string FeedbackClientId_StoredSecretId { get; } = "MLFEEDBACKAUTHID";
    private string FeedbackClientId_StoredSecretKey { get; } = "<FEEDBACK_CLIENT_ID_SECRET_KEY>";

    private string FeedbackClientSecret_StoredSecretSecret { get; } = "MLFEEDBACKAUTHSEC";
    private string FeedbackClientSecret_StoredSecretKey { get; } = "<FEEDBACK_CLIENT_SECRET_SECRET_KEY>";

    private string FeedbackClientScope_StoredSecretScope { get; } = "MLFEEDBACKAUTHSCOPE";
    private string FeedbackClientScope_StoredSecretKey { get; } = "<FEEDBACK_CLIENT_SCOPE_SECRET_KEY>";

    private string FeedbackClientHMACId_StoredSecretId { get; } = "MLFEEDBACKHMACID";
    private string FeedbackClientHMACId_StoredSecretKey { get; } = "<FEEDBACK_HMAC_ID_SECRET_KEY>";

    private string FeedbackClientHMACSecret_StoredSecretSecret { get; } = "MLFEEDBACKHMACKEY";
    private string FeedbackClientHMACSecret_StoredSecretKey { get; } = "<FEEDBACK_HMAC_KEY_SECRET_KEY>";

    /// <summary>
    /// This value is read when DefaultConfiguration is first built and again on every registry
    /// check. Because the default configuration is cached, setting it after that first read changes
    /// only the registry default.
    /// </summary>
    public bool IsFeedbackEnabledByDefault { get; set; } = true;

    private IEndpointConfigurationService Endpoints { get; }
    private IRegistryService Registry { get; }
    private ISecretService Secrets { get; }
    private IMADEqualityComparer Comparer { get; }
    private IHashCalculationService Hashing { get; }

    private MADFeedbackConfiguration defaultConfiguration;
    public MADFeedbackConfiguration DefaultConfiguration
    {
        get
        {
            if (defaultConfiguration == null) { defaultConfiguration = new MADFeedbackConfiguration(IsFeedbackEnabledByDefault); }
            return defaultConfiguration;
        }
    }
    public MADFeedbackConfiguration OnlineConfiguration { get; set; }
    /// <summary>
    /// A non-null online configuration always wins, and assigning null reverts to the default.
    /// </summary>
    public MADFeedbackConfiguration ActiveConfiguration => OnlineConfiguration ?? DefaultConfiguration;

    /// <summary>
    /// Example: EnableFeedback is true and Endpoint resolves, but the FeedbackEnabled bit is 0
    /// under the current-user key, so the result is false. RegistryService.ReadFeedbackEnabled also
    /// requires the general telemetry switch and the machine-level bit.
    /// </summary>
    public virtual bool IsFeedbackEnabled => IsFeedbackEnabledInConfig && IsFeedbackEnabledInRegistry;
    public virtual bool IsFeedbackEnabledInRegistry => Registry.ReadFeedbackEnabled(IsFeedbackEnabledByDefault);
    public virtual bool IsFeedbackEnabledInConfig => ActiveConfiguration.EnableFeedback && !string.IsNullOrEmpty(Endpoint);
    public virtual bool IsParameterFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableParameterFeedback;
    public virtual bool IsResultFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableResultFeedback;
    public virtual bool IsActionsFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableActionsFeedback;

    private string DefaultAuthEndpoint { get; }
    private string DefaultEndpoint { get; }
    private string EndpointKey => ActiveConfiguration.EndpointKey;

    /// <summary>
    /// Falls back to DefaultEndpoint both when no endpoint service is injected and when GetUrl
    /// returns null. IsFeedbackEnabledInConfig treats a null or empty result as feedback off.
    /// </summary>
    public string Endpoint => Endpoints?.GetUrl(BelviLix.AutoDesign.Common.Enums.Endpoint.FeedbackAPI) ?? DefaultEndpoint;
    public string AuthEndpoint => Endpoints?.GetUrl(BelviLix.AutoDesign.Common.Enums.Endpoint.BelviLixAuth) ?? DefaultAuthEndpoint;
    /// <summary>
    /// Example: an AuthEndpoint of "x/" or "x" both give "x/connect/token", and a null AuthEndpoint
    /// yields null rather than a bare path.
    /// </summary>
    public string TokenEndpoint => AuthEndpoint == null ? null : AuthEndpoint.TrimEnd('/') + "/connect/token";
    public string Environment => ActiveConfiguration.EnvironmentStr;

    /// <summary>
    /// Every read asks the secret service again, so nothing is cached here, and a missing service
    /// yields null.
    /// </summary>
    private ClientSecret FeedbackCrypter_StoredSecret => Secrets?.GetSecret(FeedbackCrypter_StoredSecretId, FeedbackCrypter_StoredSecretKey);

    public string CrypterSecret
    {
        get
        {
            string storedSecret = FeedbackCrypter_StoredSecret?.Secret;
            if (string.IsNullOrEmpty(storedSecret)) { return null; }
            // The stored value is Base64 text. For example, "YWJj" becomes the bytes 61 62 63 and
            // then "abc". Text that is not valid Base64 makes Convert.FromBase64String throw
            // FormatException.
            byte[] secret = Convert.FromBase64String(storedSecret);
            return Encoding.UTF8.GetString(secret);
        }
    }

    public string CrypterSecretHash
    {
        get
        {
            string secret = CrypterSecret;
            if (string.IsNullOrEmpty(secret)) { return null; }
            // Hashes the decoded secret, so the hash matches CrypterSecret rather than the stored
            // Base64 form.
            return Hashing.CalculateSHA256Hash(secret);
        }
    }

    private ClientSecret FeedbackClientId_StoredSecret => Secrets?.GetSecret(FeedbackClientId_StoredSecretId, FeedbackClientId_StoredSecretKey);
    public string FeedbackClientId => FeedbackClientId_StoredSecret?.Secret;

    private ClientSecret FeedbackClientSecret_StoredSecret => Secrets?.GetSecret(FeedbackClientSecret_StoredSecretSecret, FeedbackClientSecret_StoredSecretKey);
    public string FeedbackClientSecret => FeedbackClientSecret_StoredSecret?.Secret;

    private ClientSecret FeedbackClientScope_StoredSecret => Secrets?.GetSecret(FeedbackClientScope_StoredSecretScope, FeedbackClientScope_StoredSecretKey);
    public string FeedbackClientScope => FeedbackClientScope_StoredSecret?.Secret;

    private ClientSecret FeedbackClientHMACId_StoredSecret => Secrets?.GetSecret(FeedbackClientHMACId_StoredSecretId, FeedbackClientHMACId_StoredSecretKey);
    public string FeedbackClientHMACId => FeedbackClientHMACId_StoredSecret?.Secret;

    private ClientSecret FeedbackClientHMACSecret_StoredSecret => Secrets?.GetSecret(FeedbackClientHMACSecret_StoredSecretSecret, FeedbackClientHMACSecret_StoredSecretKey);
    public string FeedbackClientHMACKey => FeedbackClientHMACSecret_StoredSecret?.Secret;

    public void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
    {
        _ = args ?? throw new ArgumentNullException(nameof(args));
        // Only a null args is rejected up front. The comparer check skips replacing an equal
        // configuration. If the new Feedback section is null, ActiveConfiguration falls back to
        // the default.
        if (Comparer.Equals(OnlineConfiguration, args.NewConfiguration.Feedback)) { return; }
        OnlineConfiguration = args.NewConfiguration.Feedback;
    }
}

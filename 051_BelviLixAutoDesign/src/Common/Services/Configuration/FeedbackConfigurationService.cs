/*
 * Works out what the feedback client needs: whether feedback and each kind of it is switched on,
 * which URLs to call, and which credentials and encryption key to send. The switches are read from
 * the active configuration, which is the online one once an update has supplied it and the
 * built-in default otherwise, and they are also gated by the registry flag. URLs come from the
 * injected endpoint service. Credentials are fetched from the secret store by fixed id and key
 * pairs on every read. OnOnlineConfigurationUpdated replaces the online configuration when the
 * cloud sends a different one.
 */
using System;
using System.Text;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Models.Configuration.Online;

#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    internal class FeedbackConfigurationService : IFeedbackConfigurationService, IConfigWithOnlineUpdateSupport
    {
        private IEndpointConfigurationService Endpoints { get; }
        private IRegistryService Registry { get; }
        private ISecretService Secrets { get; }
        private IMADEqualityComparer Comparer { get; }
        private IHashCalculationService Hashing { get; }

        /// <summary>
        /// Starts as a fresh instance, so ActiveConfiguration has a value before any online update
        /// arrives.
        /// </summary>
        public MADFeedbackConfiguration DefaultConfiguration { get; set; } = new MADFeedbackConfiguration();
        public MADFeedbackConfiguration OnlineConfiguration { get; set; }
        /// <summary>
        /// A null OnlineConfiguration falls through to DefaultConfiguration, so setting it back to
        /// null reverts every switch below to the defaults.
        /// </summary>
        public MADFeedbackConfiguration ActiveConfiguration => OnlineConfiguration ?? DefaultConfiguration;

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
        /// Both sources must agree. With EnableFeedback true and an endpoint present but the
        /// registry flag false, the result is false, and the three per-kind switches below then
        /// read false too.
        /// </summary>
        public virtual bool IsFeedbackEnabled => IsFeedbackEnabledInConfig && IsFeedbackEnabledInRegistry;
        public virtual bool IsFeedbackEnabledInRegistry => Registry.FeedbackEnabled;
        /// <summary>
        /// A null or empty feedback endpoint disables feedback even when the configuration enables
        /// it, so nothing is reported as sendable without a target URL.
        /// </summary>
        public virtual bool IsFeedbackEnabledInConfig => ActiveConfiguration.EnableFeedback && !string.IsNullOrEmpty(Endpoint);
        public virtual bool IsParameterFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableParameterFeedback;
        public virtual bool IsResultFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableResultFeedback;
        public virtual bool IsActionsFeedbackEnabled => IsFeedbackEnabled && ActiveConfiguration.EnableActionsFeedback;

        private string DefaultAuthEndpoint { get; }
        private string DefaultEndpoint { get; }

        private string EndpointKey => ActiveConfiguration.EndpointKey;

        /// <summary>
        /// The endpoint service is asked first. DefaultEndpoint is used when that service is absent
        /// or returns null for FeedbackAPI. The URL is evaluated on every read, so changes in the
        /// endpoint service show up at once.
        /// </summary>
        public string Endpoint => Endpoints?.GetUrl(Enums.Endpoint.FeedbackAPI) ?? DefaultEndpoint;

        public string AuthEndpoint => Endpoints?.GetUrl(Enums.Endpoint.BelviLixAuth) ?? DefaultAuthEndpoint;
        /// <summary>
        /// Trailing slashes are trimmed before the path is appended, so "auth/" and "auth" both
        /// give "auth/connect/token". A null auth endpoint stays null instead of becoming a bare
        /// path.
        /// </summary>
        public string TokenEndpoint => AuthEndpoint == null ? null : AuthEndpoint.TrimEnd('/') + "/connect/token";
        public string Environment => ActiveConfiguration.EnvironmentStr;

        private string FeedbackCrypter_StoredSecretId { get; } = "MLFEEDBACKASYMPUB";
        private string FeedbackCrypter_StoredSecretKey { get; } = "9663ABF3-BB06-4150-B274-8BE18FEA24CA";
        /// <summary>
        /// Each stored secret is looked up by its id and key pair. Because these are
        /// expression-bodied properties, the lookup runs again on every read, and a missing secret
        /// service yields null.
        /// </summary>
        private ClientSecret FeedbackCrypter_StoredSecret => Secrets?.GetSecret(FeedbackCrypter_StoredSecretId, FeedbackCrypter_StoredSecretKey);
        public string CrypterSecret
        {
            get
            {
                // The stored value is Base64 text, which is decoded to bytes and read as UTF-8. A
                // null or empty value returns null, and text that is not valid Base64 makes
                // Convert.FromBase64String throw FormatException.
                var secret = FeedbackCrypter_StoredSecret?.Secret;
                if (string.IsNullOrEmpty(secret)) return null;
                var secretBytes = Convert.FromBase64String(secret);
                return Encoding.UTF8.GetString(secretBytes);
            }
        }
        public string CrypterSecretHash
        {
            get
            {
                var secret = CrypterSecret;
                if (string.IsNullOrEmpty(secret)) return null;
                // Hashes the decoded key, not its stored Base64 form, so the result is the SHA-256
                // of exactly what CrypterSecret returns.
                return Hashing.CalculateSHA256Hash(secret);
            }
        }

        private string FeedbackClientId_StoredSecretId { get; } = "MLFEEDBACKAUTHID";
        private string FeedbackClientId_StoredSecretKey { get; } = "1FD1C766-7C64-4297-AA83-AA403BE75880";
        private ClientSecret FeedbackClientId_StoredSecret => Secrets?.GetSecret(FeedbackClientId_StoredSecretId, FeedbackClientId_StoredSecretKey);
        /// <summary>
        /// Null when the secret service or the stored entry is missing. The client secret, scope
        /// and HMAC values below follow the same rule.
        /// </summary>
        public string FeedbackClientId => FeedbackClientId_StoredSecret?.Secret;

        private string FeedbackClientSecret_StoredSecretSecret { get; } = "MLFEEDBACKAUTHSEC";
        private string FeedbackClientSecret_StoredSecretKey { get; } = "1E55A2B2-EFE7-42FF-A505-0B1A13096135";
        private ClientSecret FeedbackClientSecret_StoredSecret => Secrets?.GetSecret(FeedbackClientSecret_StoredSecretSecret, FeedbackClientSecret_StoredSecretKey);
        public string FeedbackClientSecret => FeedbackClientSecret_StoredSecret?.Secret;

        private string FeedbackClientScope_StoredSecretScope { get; } = "MLFEEDBACKAUTHSCOPE";
        private string FeedbackClientScope_StoredSecretKey { get; } = "1511D987-9A37-48C5-B4F3-5FFD3531A4EE";
        private ClientSecret FeedbackClientScope_StoredSecret => Secrets?.GetSecret(FeedbackClientScope_StoredSecretScope, FeedbackClientScope_StoredSecretKey);
        public string FeedbackClientScope => FeedbackClientScope_StoredSecret?.Secret;

        private string FeedbackClientHMACId_StoredSecretId { get; } = "MLFEEDBACKHMACID";
        private string FeedbackClientHMACId_StoredSecretKey { get; } = "232611FF-8041-4027-8647-736711367FB4";
        private ClientSecret FeedbackClientHMACId_StoredSecret => Secrets?.GetSecret(FeedbackClientHMACId_StoredSecretId, FeedbackClientHMACId_StoredSecretKey);
        public string FeedbackClientHMACId => FeedbackClientHMACId_StoredSecret?.Secret;

        private string FeedbackClientHMACSecret_StoredSecretSecret { get; } = "MLFEEDBACKHMACKEY";
        private string FeedbackClientHMACSecret_StoredSecretKey { get; } = "25B2DACE-5166-4D31-84B1-6C8342DA6A7A";
        private ClientSecret FeedbackClientHMACSecret_StoredSecret => Secrets?.GetSecret(FeedbackClientHMACSecret_StoredSecretSecret, FeedbackClientHMACSecret_StoredSecretKey);
        public string FeedbackClientHMACKey => FeedbackClientHMACSecret_StoredSecret?.Secret;

        /// <summary>
        /// Indicates that cloud configuration has been updated
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Event args</param>
        public void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
        {
            // Only a null args object is rejected here; the Feedback section inside it may be
            // null.
            if (args == null)
                throw new ArgumentNullException(nameof(args));
            // When the injected comparer finds the incoming feedback section equal to the current
            // one, the existing instance is kept and nothing changes.
            if (Comparer.Equals(OnlineConfiguration, args.NewConfiguration.Feedback)) return;
            // A null incoming section is assigned as well, which makes ActiveConfiguration fall
            // back to DefaultConfiguration.
            OnlineConfiguration = args.NewConfiguration.Feedback;
        }
    }
}
#pragma warning restore CS1591

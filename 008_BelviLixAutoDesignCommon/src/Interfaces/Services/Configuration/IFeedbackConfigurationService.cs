/*
 * Feedback settings: an overall switch and one per feedback kind, the endpoints and environment,
 * an encryption secret with its hash, and client credentials including an HMAC id and key. Through
 * its base interface it also receives online configuration updates.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IFeedbackConfigurationService : IConfigWithOnlineUpdateSupport
    {
        bool IsFeedbackEnabled { get; }
        bool IsFeedbackEnabledByDefault { get; }
        bool IsParameterFeedbackEnabled { get; }
        bool IsResultFeedbackEnabled { get; }
        bool IsActionsFeedbackEnabled { get; }

        string TokenEndpoint { get; }
        string Endpoint { get; }
        string Environment { get; }

        string CrypterSecret { get; }
        string CrypterSecretHash { get; }

        string FeedbackClientId { get; }
        string FeedbackClientSecret { get; }
        string FeedbackClientScope { get; }
        string FeedbackClientHMACId { get; }
        string FeedbackClientHMACKey { get; }
    }
}

/*
 * Builds a feedback client for the requested authentication scheme, taking its credentials from
 * the feedback section of the application's configuration services each time a client is created.
 */
using System;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Client.Interfaces;
using BelviLix.AutoDesign.Feedback.Client.Services;
using BelviLix.AutoDesign.Feedback.Enums;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;

namespace BelviLix.AutoDesign.Feedback.Factories.Internal;

public class FeedbackClientFactory : IFeedbackClientFactory
{
    private IAppServices _services;

    public FeedbackClientFactory(IAppServices services)
    {
        _services = services;
    }

    /// <summary>
    /// Evaluated anew on every access rather than cached, so each created client reads whatever the
    /// configuration service returns at that moment.
    /// </summary>
    private Common.Interfaces.Services.Configuration.IFeedbackConfigurationService Config => _services.Configuration.Feedback;



    public IFeedbackClient CreateFeedbackClient(FeedbackClientScheme clientScheme)
    {
        switch (clientScheme)
        {
            case FeedbackClientScheme.HMAC:
                return CreateHMACClient();
            case FeedbackClientScheme.Bearer:
                return CreateBearerClient();
            default:
                // Any value other than HMAC or Bearer, including an integer cast to the enum that
                // matches no member, fails here.
                throw new ArgumentOutOfRangeException(nameof(clientScheme), clientScheme, null);
        }
    }

    FeedbackClientWithHmacScheme CreateHMACClient()
    {
        return new FeedbackClientWithHmacScheme(Config.FeedbackClientHMACId, Config.FeedbackClientHMACKey);
    }
    
    FeedbackClientWithBearerScheme CreateBearerClient()
    {
        // The bearer client gets a token endpoint plus client credentials and scope, while the
        // HMAC client needs only an id and key.
        return new FeedbackClientWithBearerScheme(
            Config.TokenEndpoint,
            Config.FeedbackClientId, 
            Config.FeedbackClientSecret, 
            Config.FeedbackClientScope);
    }
}

/*
 * Keys for service URLs, resolved through the endpoint configuration's GetUrl.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum Endpoint
    {
        MADHelp,
        PartnerAPI,
        TelemetryAPI,
        FeedbackAPI,
        ReleaseNotes,
        BelviLixAuth
    }
}

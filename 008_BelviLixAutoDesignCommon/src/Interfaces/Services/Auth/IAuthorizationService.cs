/*
 * Gives tokens per client and checks whether a token holds a named claim.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface IAuthorizationService
    {
        bool TryGetToken(string client, out string token);
        string GetToken(string client);

        bool IsAuthorized(string token, string claim);
        (string appId, string appKey) GetAppIdAndKey(string token);
    }
}

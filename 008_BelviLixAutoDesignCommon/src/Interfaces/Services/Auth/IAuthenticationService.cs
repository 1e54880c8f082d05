/*
 * Issues and checks tokens. Authenticate returns a token directly, while TryAuthenticate reports
 * success as a bool. A token can be mapped back to its app id and key, and a signature can be
 * checked against content.
 */
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models.Auth;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface IAuthenticationService
    {
        bool TryAuthenticate(AuthenticationRequest request, out string token);
        string Authenticate(AuthenticationRequest request);
        (string appId, string appKey) GetAppIdAndKey(string token);
        bool IsValid(string token);
        void AuthenticateSignature(string appId, string appKey, string content, string signature);
    }
}

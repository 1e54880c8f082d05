using System.Net;
using RenriRix.Interfaces;

namespace RenriRix.Handlers
{
    /// <summary>
    /// The MagiCloud sign-in's token provider. Sign-in is not part of the controller: the host
    /// sets the token it got, and the browser sessions and downloads read it from here.
    /// </summary>
    public class MagiCloudAuthenticationHandler : ITokenProvider
    {
        public static MagiCloudAuthenticationHandler Authenticator { get; } = new MagiCloudAuthenticationHandler();

        public string Token { get; set; }

        public string GetToken() => Token;
    }

    public static class DalneNexAuthenticationHandler
    {
        /// <summary>Adds "Authorization: schema token" to the client's requests.</summary>
        public static void AddAuthorizationHeader(WebClient webClient, string schema, string token)
        {
            if (string.IsNullOrEmpty(token))
                return;
            webClient.Headers[HttpRequestHeader.Authorization] = string.IsNullOrEmpty(schema) ? token : $"{schema} {token}";
        }
    }
}

/*
 * Stores client secrets and finds one by app id and key.
 */
using BelviLix.AutoDesign.Common.Models.Auth;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface ISecretService
    {
        ClientSecret GetSecret(string appId, string appKey);
        void AddSecret(ClientSecret secret);
    }
}

/*
 * Issues nonces and tracks their use through check, try-use and use operations.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface INonceService
    {
        string GetNonce();
        bool IsNonceUsed(string nonce);
        bool TryUseNonce(string nonce);
        void UseNonce(string nonce);
    }
}

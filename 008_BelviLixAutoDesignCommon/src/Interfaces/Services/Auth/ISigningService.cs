/*
 * Produces a signature string for content using a secret.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface ISigningService
    {
        string Sign(string content, string secret);
    }
}

/*
 * Resolves service URLs by enum key or string key, gives a default help URL, and receives online
 * updates.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IEndpointConfigurationService : IConfigWithOnlineUpdateSupport
    {
        string GetDefaultHelpUrl();
        string GetUrl(Endpoint key);
        string GetUrl(string key);
    }
}

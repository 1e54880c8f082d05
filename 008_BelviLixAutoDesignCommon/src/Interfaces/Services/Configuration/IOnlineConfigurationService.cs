/*
 * Fetches configuration online, reports where the configuration came from, and raises an event on
 * update. It offers an async try, a sync try that returns success, and a plain update.
 */
using BelviLix.AutoDesign.Common.Enums;
using System.Threading.Tasks;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IOnlineConfigurationService
    {
        ConfigLoadStatus LoadedStatus { get; }

        Task TryUpdateConfigurationAsync();
        bool TryUpdateConfiguration();
        void UpdateConfiguration();

        event ConfigurationUpdatedHandler OnOnlineConfigurationUpdated;
    }
}

/*
 * Online configuration source that never loads anything. LoadedStatus is always Offline and
 * UpdateConfiguration does nothing. TryUpdateConfiguration returns false, and
 * TryUpdateConfigurationAsync returns an already completed task.
 */
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    internal class OnlineConfigurationService : IOnlineConfigurationService
    {
        public ConfigLoadStatus LoadedStatus => ConfigLoadStatus.Offline;

        public event ConfigurationUpdatedHandler OnOnlineConfigurationUpdated;

        public bool TryUpdateConfiguration()
        {
            return false;
        }

        public Task TryUpdateConfigurationAsync()
        {
            return Task.Delay(0);
        }

        public void UpdateConfiguration()
        {
        }
    }
}
#pragma warning restore CS1591

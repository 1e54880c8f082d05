/*
 * Configuration sections that react to online updates; the handler matches the
 * ConfigurationUpdatedHandler signature.
 */
using BelviLix.AutoDesign.Common.Models.Configuration.Args;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IConfigWithOnlineUpdateSupport
    {
        void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args);
    }
}

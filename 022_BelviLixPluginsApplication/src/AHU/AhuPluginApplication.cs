// Base of the air handling unit (AHU) plug-in application; its statistics count as ventilation.
namespace BelviLix.Plugins.Application.AHU
{
    public abstract class AhuPluginApplication : BasePluginApplication
    {
        protected AhuPluginApplication(string pluginName) : base(pluginName)
        {
        }
    }
}

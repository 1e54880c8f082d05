// The hood configurator's connection module: the web operation that returns the hood to insert.
using BelviLix.Plugins.Application.ConnectionModule;

namespace BelviLix.Plugins.Application.Hood
{
    public abstract class HoodConnectionModule : BaseConnectionModule
    {
    }
}

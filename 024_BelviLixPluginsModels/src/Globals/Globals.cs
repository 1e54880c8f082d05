// Shared enums of the product models: connection shapes and sizing modes as the product database numbers them.
namespace BelviLix.Plugins.Models.Globals
{
    public enum ConnectionPointShape
    {
        Circular,
        Rectangular
    }

    public enum SizingModes
    {
        ProductSelection
    }
}

namespace BelviLix.Plugins.Models.Globals.Extensions
{
    public static class GlobalsExtensions
    {
    }
}

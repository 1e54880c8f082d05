// The Plugin Manager's localized texts (Properties/Resources.resx).
namespace BelviLix.PluginManager.PluginManagerWPF.Properties
{
  using System.Resources;

  internal static class Resources
  {
    /// <summary>
    /// Strings are looked up under this base name in this assembly, per culture, when
    /// LocalString.Get asks.
    /// </summary>
    internal static ResourceManager ResourceManager { get; } = new ResourceManager("BelviLix.PluginManager.PluginManagerWPF.Properties.Resources", typeof(Resources).Assembly);
  }
}

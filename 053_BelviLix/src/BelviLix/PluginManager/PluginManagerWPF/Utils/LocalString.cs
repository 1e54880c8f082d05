// Localized texts of the Plugin Manager by name, in the current user interface culture.
namespace BelviLix.PluginManager.PluginManagerWPF.Utils
{
  using System.Globalization;
  using BelviLix.PluginManager.PluginManagerWPF.Properties;

  public static class LocalString
  {
    /// <summary>The text named key, or the key itself when there is none.</summary>
    public static string Get(string key)
    {
      return Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
    }
  }
}

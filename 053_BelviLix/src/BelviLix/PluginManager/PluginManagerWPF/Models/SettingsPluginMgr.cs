// The Plugin Manager's run-time settings: the platform (AutoCAD or Revit) whose plug-ins it manages.
namespace BelviLix.PluginManager.PluginManagerWPF.Models
{
  public static class SettingsPluginMgr
  {
    public static SettingsStorage.Platform Platform { get; set; } = SettingsStorage.Platform.MCACA;
  }
}

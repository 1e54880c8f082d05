// View model of the Plugin Manager's updates page: the user's language, settings and the four news headlines with their links.
namespace BelviLix.PluginManager.PluginManagerWPF.ViewModels
{
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using BelviLix.PluginManager.PluginManagerWPF.Models;

  public class UpdateItemsVM : INotifyPropertyChanged
  {
    string rss1, rss2, rss3, rss4, rssUri1, rssUri2, rssUri3, rssUri4;

    public UpdateItemsVM(SettingsStorage settingsStorage)
    {
      SettingsStorage = settingsStorage;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public SettingsStorage SettingsStorage { get; }

    /// <summary>Two-letter code of the user interface language, e.g. "en".</summary>
    public string UsedLanguage { get; set; }

    public string RSS1 { get => rss1; set => Set(ref rss1, value); }
    public string RSS2 { get => rss2; set => Set(ref rss2, value); }
    public string RSS3 { get => rss3; set => Set(ref rss3, value); }
    public string RSS4 { get => rss4; set => Set(ref rss4, value); }
    public string RSSUri1 { get => rssUri1; set => Set(ref rssUri1, value); }
    public string RSSUri2 { get => rssUri2; set => Set(ref rssUri2, value); }
    public string RSSUri3 { get => rssUri3; set => Set(ref rssUri3, value); }
    public string RSSUri4 { get => rssUri4; set => Set(ref rssUri4, value); }

    void Set(ref string field, string value, [CallerMemberName] string name = null)
    {
      field = value;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}

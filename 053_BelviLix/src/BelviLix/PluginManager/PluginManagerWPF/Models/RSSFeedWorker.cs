/*
 * Picks a news feed URL from the view model's UsedLanguage, downloads and parses it as a
 * syndication feed over TLS 1.2, and copies the title and first link of each of up to four leading
 * items into the view model's RSS1–RSS4 and RSSUri1–RSSUri4 properties. Web and socket exceptions
 * are swallowed, so the view model keeps whatever it showed before. Any other exception opens a
 * topmost error dialog with a timestamp and the message.
 */
namespace BelviLix.PluginManager.PluginManagerWPF.Models
{
  using BelviLix.PluginManager.PluginManagerWPF.Properties;
  using BelviLix.PluginManager.PluginManagerWPF.Utils;
  using BelviLix.PluginManager.PluginManagerWPF.ViewModels;
  using BelviLix.PluginManager.PluginManagerWPF.Views;
  using System;
  using System.Linq;
  using System.Net;
  using System.Net.Sockets;
  using System.ServiceModel.Syndication;
  using System.Xml;

  /// <summary>
  ///   Reads the RSS feed from BelviLix site. Currently iconics is not read.
  /// </summary>
  public class RSSFeedWorker
  {
    /// <summary>
    ///  UpdateItemsVM
    /// </summary>
    private UpdateItemsVM updateItemsVM;

    /// <summary>
    ///  Settings storage 
    /// </summary>
    private SettingsStorage settingsStorage;

    /// <summary>
    ///   Creates the feed worker.
    /// </summary>
    public RSSFeedWorker(UpdateItemsVM updateItemsVM)
    {
      this.updateItemsVM = updateItemsVM;
      this.settingsStorage = updateItemsVM.SettingsStorage;
    }

    /// <summary>
    /// Lode the rss feed from BelviLix news site. Get news items from location
    /// Title and link can reade at the moment, iconics is off.
    /// </summary>
    public void LoadRSSFeed()
    {
      try
      {
        // select news feed based on user interface langugae
        string url = string.Empty;
        // Codes must match exactly, so a value such as "zh-CN" does not hit "zh" and gets the
        // English feed, as "es" and unknown codes do.
        switch (this.updateItemsVM.UsedLanguage)
        {
        case "de":
          url = SettingsStorage.UrlNewsRssDe;
          break;
        case "fr":
          url = SettingsStorage.UrlNewsRssFr;
          break;
        case "ru":
          url = SettingsStorage.UrlNewsRssRu;
          break;
        case "zh":
          url = SettingsStorage.UrlNewsRssCn;
          break;
        case "es":
          url = SettingsStorage.UrlNewsRssEn;
          break;
        case "en":
          url = SettingsStorage.UrlNewsRssEn;
          break;
        default:
          url = SettingsStorage.UrlNewsRssEn;
          break;
        }

        // This sets the protocol for the whole process, not just this request, and must come
        // before the https feed is opened.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        // XmlReader.Create with a URL string fetches the document itself, so network errors
        // surface here or in SyndicationFeed.Load.
        XmlReader reader = XmlReader.Create(url);
        SyndicationFeed feed = SyndicationFeed.Load(reader);

        if (feed != null)
        {
          // ElementAtOrDefault returns null past the end, so a feed with two items fills only
          // slots 1 and 2, and slots 3 and 4 keep their earlier values.
          var item = feed.Items.ElementAtOrDefault(0);
          if (item != null)
          {
            this.updateItemsVM.RSS1 = item.Title.Text;
            // ElementAt(0) throws for an item without links; that reaches the general catch after
            // the earlier slots were already set.
            this.updateItemsVM.RSSUri1 = item.Links.ElementAt(0).Uri.ToString();
          }

          item = feed.Items.ElementAtOrDefault(1);
          if (item != null)
          {
            this.updateItemsVM.RSS2 = item.Title.Text;
            this.updateItemsVM.RSSUri2 = item.Links.ElementAt(0).Uri.ToString();
          }

          item = feed.Items.ElementAtOrDefault(2);
          if (item != null)
          {
            this.updateItemsVM.RSS3 = item.Title.Text;
            this.updateItemsVM.RSSUri3 = item.Links.ElementAt(0).Uri.ToString();
          }

          item = feed.Items.ElementAtOrDefault(3);
          if (item != null)
          {
            this.updateItemsVM.RSS4 = item.Title.Text;
            this.updateItemsVM.RSSUri4 = item.Links.ElementAt(0).Uri.ToString();
          }
        }

        reader.Close();
      }
      catch (WebException)
      {
      }
      catch (SocketException)
      {
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
        ErrorDialogWPF errorDialog = new ErrorDialogWPF
        {
          Topmost = true,
          AtTextBox =
                  {
                      Text = DateTime.Now.ToString(SettingsStorage.DateFormat)
                  },
          MessagetextBlock =
                  {
                      Text = LocalString.Get("ErrorRssFeed") + " " + msg
                  }
        };
        // ShowDialog blocks the calling thread until the user closes the dialog.
        errorDialog.ShowDialog();
      }
    }
  }
}

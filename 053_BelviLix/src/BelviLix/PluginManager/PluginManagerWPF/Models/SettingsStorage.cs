namespace BelviLix.PluginManager.PluginManagerWPF.Models
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.Win32;
  using BelviLix.PluginManager.PluginManagerWPF.Properties;
  using BelviLix.PluginManager.PluginManagerWPF.Utils;

  /// <summary>
  /// Holds shared constants and the per-user settings. Settings are written to the current user
  /// hive only, but reads fall back to the machine hive.
  /// </summary>
  public class SettingsStorage
  {
    public const string Europe = "Europe";              // Needed for region settings
    public const string UrlNewsRssEn = "https://www.belvilix.com/en/blog/feed/";
    public const string UrlNewsRssDe = "https://www.belvilix.com/de/blog-deutsch/feed/";
    public const string UrlNewsRssFr = "https://www.belvilix.com/fr/blog_fr/feed/";
    public const string UrlNewsRssRu = "https://www.belvilix.com/ru/blog-ru/feed/";
    public const string UrlNewsRssCn = "https://www.belvilix.com/zh/blog-cn/feed/";
    public const string UrlNewsRssEs = "https://www.belvilix.com/en/blog/feed/";
    public const string UrlNewsEn = "https://www.belvilix.com/en/blog/";
    public const string UrlNewsDe = "https://www.belvilix.com/de/blog-deutsch/";
    public const string UrlNewsFr = "https://www.belvilix.com/fr/blog_fr/";
    public const string UrlNewsRu = "https://www.belvilix.com/ru/blog-ru/";
    public const string UrlNewsCn = "https://www.belvilix.com/zh/blog-cn/";
    public const string UrlNewsEs = "https://www.belvilix.com/es/blog-es/";
    public const string UrlBelvilixEn = "http://www.belvilix.com/en";
    public const string UrlBelvilixDe = "http://www.belvilix.com/de";
    public const string UrlBelvilixFr = "http://www.belvilix.com/fr";
    public const string UrlBelvilixRu = "http://www.belvilix.com/ru";
    public const string UrlBelvilixCn = "http://www.belvilix.com/cn";
    public const string UrlBelvilixEs = "http://www.belvilix.com/es";

    public const string DateFormat = "dd.MM.yyyy  HH:mm:ss";    // date format
    public const string AllIssues = "all_issues";

    public const string StartOfCultureInfo = "CI:";
    public const string StartOfRevitVersion = "RV:";

    /// <summary>
    /// Root key for this application's own settings. Discipline flags sit below it under a
    /// per-platform subkey.
    /// </summary>
    public const string SubKeyRoot = @"Software\Welvidor Oy\Plugin Manager";

    public enum Issue
    {
      Plugins = 1
    }

    /// <summary>
    /// Plugin installation/update results.
    /// </summary>
    public enum ErrorCodes
    {
      /// <summary>
      /// The values 0, 1602 and 3010 match the standard Windows Installer exit codes for success,
      /// user cancel and success with reboot required.
      /// </summary>
      ERROR_SUCCESS = 0,

      ERROR_INSTALL_USEREXIT = 1602,

      ERROR_SUCCESS_REBOOT_REQUIRED = 3010,

      ERROR_FAULT = -1
    }

    /// <summary>
    /// Detail json information = install, update
    /// </summary>
    public enum PluginStatus
    {
      /// <summary>
      /// Update and Install take 1 and 2 implicitly. Inserting a member ahead of them would shift
      /// any stored or compared numbers.
      /// </summary>
      Installed = 0,
      Update,
      Install
    }

    /// <summary>
    /// For reading and writing the near registry settings.
    /// Determine where some data is saved.
    /// </summary>
    private const string KeyLocalizationsA = "LocalizationsA";
    private const string KeyLocalizationsDownloadPathA = "LocalizationsDownloadPathA";
    private const string KeyPluginsR = "PluginsR";
    private const string KeySourceServer = "SourceServer";
    private const string KeyListOnlyUpdatesForPlugins = "ListOnlyUpdatesForPlugins";

    // needs to be modifiable for unit tests
    private Microsoft.Win32.RegistryKey baseRegistryKey = Microsoft.Win32.Registry.CurrentUser;

    /// <summary>
    /// The trailing backslash lets a file name be appended directly, for example
    /// "&lt;LocalAppData&gt;\temp\setup.msi".
    /// </summary>
    private string pluginInstallPath = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"\temp\");

    private string registryPathForAutoCAD = @"Software\Welvidor Oy\BelviLix";

    private string registryPathForRevit = @"Software\Welvidor Oy\BelviLix-RS";

    public enum Platform
    {
      MCACA = 1,
      MCREV = 2
    }
    public string PluginInstallPath
    {
      get
      {
        return this.pluginInstallPath;
      }
      set
      {
        this.pluginInstallPath = value;
      }
    }
    /// <summary>
    /// Get platform type file used in scheduler list.
    /// </summary>
    public string PlatformType
    {
      get
      {
        // The platform is read from a static setting. Any value other than the two known ones
        // throws, and so does every discipline property, because they build their key path from
        // this value.
        if (Models.SettingsPluginMgr.Platform == Models.SettingsStorage.Platform.MCACA)
        {
          return "mcaca";
        }
        else if (Models.SettingsPluginMgr.Platform == Models.SettingsStorage.Platform.MCREV)
        {
          return "mcrev";
        }
        else
        {
          throw new NotSupportedException("Selected platfrom type not supported");
        }
      }
    }

    /// <summary>
    /// Ventcad and belvilix crm
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool Ventilation
    {
      get
      {
        // The value is read as a string, so a value stored as a DWORD is treated as missing. A
        // missing value means the discipline is enabled. Convert.ToBoolean throws for any text
        // other than "True" or "False", ignoring case.
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "Ventilation");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        // SetValue stores a bool as the string "True" or "False", which the getter reads back. The
        // false result returned on a failed write is ignored here.
        this.WriteRegistryObject(this.SubKeyDisciplines, "Ventilation", value);
      }
    }

    /// <summary>
    /// PIM and belvilix ded
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool HeatingAndPiping
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "HeatingAndPiping");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "HeatingAndPiping", value);
      }
    }

    /// <summary>
    /// Firecad and belvilix fpd
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool Sprinklers
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "Sprinklers");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "Sprinklers", value);
      }
    }

    /// <summary>
    /// Sanicad and belvilix fsp
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool Sewerage
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "Sewerage");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "Sewerage", value);
      }
    }

    /// <summary>
    /// Elcad and belvilix erd
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool Electrical
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "Electrical");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "Electrical", value);
      }
    }

    /// <summary>
    /// TeleCad and belvilix tps
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool TeleData
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "TeleData");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "TeleData", value);
      }
    }

    /// <summary>
    /// Contracad and belvilix cds
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool BuildingAutomation
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "BuildingAutomation");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "BuildingAutomation", value);
      }
    }

    /// <summary>
    /// Room and belvilix rms
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool Room
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "Room");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "Room", value);
      }
    }

    /// <summary>
    /// System Designer and belvilix sds
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool SystemDesigner
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "SystemDesigner");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "SystemDesigner", value);
      }
    }

    /// <summary>
    /// Circuit Designer and belvilix cds
    /// Used in scheduler creating and analysing logic
    /// </summary>
    public bool CircuitDesigner
    {
      get
      {
        string value = this.ReadRegistryObject<string>(this.SubKeyDisciplines, "CircuitDesigner");
        if (value == null)
        {
          value = "true";
        }

        return System.Convert.ToBoolean(value);
      }

      set
      {
        this.WriteRegistryObject(this.SubKeyDisciplines, "CircuitDesigner", value);
      }
    }

    /// <summary>
    /// Source server name from registration.
    /// </summary>
    public string SourceServer
    {
      get
      {
        // Null when the value is absent from both the user and the machine hive, or is not stored
        // as a string.
        return this.ReadRegistryObject<string>(SubKeyRoot, KeySourceServer);
      }

      set
      {
        this.WriteRegistryObject(SubKeyRoot, KeySourceServer, value);
      }
    }

    /// <summary>
    /// Gets a sub key root based on the selected platform.
    /// </summary>
    private string SubKeyDisciplines
    {
      get
      {
        // For example "Software\Welvidor Oy\Plugin Manager\mcrev\Diciplines". The spelling is part
        // of the stored path, so changing it would orphan existing settings.
        return string.Format("{0}{1}{2}", SubKeyRoot + @"\", this.PlatformType, @"\Diciplines");
      }
    }

    /// <summary>
    /// Gets a registry path for the selected platform ("software/welvidor/belvilix or belvilix-rs")
    /// </summary>
    private string RegistrySubKey
    {
      get
      {
        // Every platform other than "mcaca" maps to the Revit path.
        if (this.PlatformType == "mcaca")
        {
          return this.registryPathForAutoCAD;
        }
        else
        {
          return this.registryPathForRevit;
        }
      }

      set
      {
        if (this.PlatformType == "mcaca")
        {
          this.registryPathForAutoCAD = value;
        }
        else
        {
          this.registryPathForRevit = value;
        }
      }
    }

    /// <summary>
    /// Language codes
    /// </summary>
    public static string GetLanguageCode(int langNo)
    {
      // Unknown numbers, including 0 for "not set", map to "en". 1514 also maps to "en".
      switch (langNo)
      {
      case 1512:
        return "en";
      case 1513:
        return "de";
      case 1515:
        return "fr";
      case 1528:
        return "ru";
      case 1539:
        return "zh-CN";
      case 1516:
        return "es";
      case 1517:
        return "it";
      case 1514:
        return "en";
      default:
        return "en";
      }
    }

    /// <summary>
    /// Reads the interface language from the registry
    /// </summary>
    /// <param name="registrySubKey">registry path</param>
    /// <returns>the language or 0 if not found</returns>
    public int GetUILanguage(string registrySubKey)
    {
      int interfaceLanguageId = 0;
      if (!string.IsNullOrEmpty(registrySubKey))
      {
        int langValue = this.ReadRegistryObject<int>(registrySubKey, "InterfaceLng");
        // Values below 1510 count as not set, so the method returns 0, which GetLanguageCode turns
        // into "en".
        if (langValue >= 1510)
        {
          interfaceLanguageId = langValue;
        }
      }

      return interfaceLanguageId;
    }

    // tries to return the language of the user interface as a language code. if not found returns default language
    public string GetLanguageCode(string registrySubKey)
    {
      return GetLanguageCode(this.GetUILanguage(registrySubKey));
    }

    /// <summary>
    /// Reads a value from current users registry or if the value doesn't exist, from HKLM
    /// </summary>
    /// <param name="subKey">Key to read</param>
    /// <param name="keyName">value to get, if "InterfaceLng" or "interfaceLng" and does not exists, the other will be tried</param>
    public T ReadRegistryObject<T>(string subKey, string keyName)
    {
      // current user
      Microsoft.Win32.RegistryKey keyCU = this.baseRegistryKey;
      // OpenSubKey opens the key read-only and gives null when the key is missing, in which case
      // the machine hive is tried.
      Microsoft.Win32.RegistryKey regSubKeyUser = keyCU.OpenSubKey(subKey);
      if (regSubKeyUser != null)
      {
        try
        {
          // special case for version check, both ways are possible
          if (keyName == "interfaceLng" || keyName == "InterfaceLng")
          {
            // try by if same letter as expect
            object intValue = regSubKeyUser.GetValue("interfaceLng", 999);

            // still not found -> try the other way
            if (((int)intValue) == 999)
            {
              intValue = regSubKeyUser.GetValue("InterfaceLng", 999);
            }

            // if found
            if (((int)intValue) != 999)
            {
              // Calling this with a T other than int for the language key makes this cast throw.
              // The catch then falls through to the machine hive.
              return (T)intValue;
            }
          }
          else
          {
            object value = regSubKeyUser.GetValue(keyName);
            if (value is T)
            {
              return (T)value;
            }
          }
        }
        catch (Exception)
        {
          // in case of error, continue
        }
      }

      // current user failed, try machine
      Microsoft.Win32.RegistryKey keyLM = Microsoft.Win32.Registry.LocalMachine;
      Microsoft.Win32.RegistryKey regSubKeyMachine = keyLM.OpenSubKey(subKey);
      if (regSubKeyMachine != null)
      {
        try
        {
          // The machine hive is read using only the name given, with no second spelling tried.
          object value = regSubKeyMachine.GetValue(keyName);
          if (value is T)
          {
            return (T)value;
          }
        }
        catch (Exception)
        {
          // in case of error, continue
        }
      }

      // current user and machine failed, return default value (0 or empty string)
      return default(T);
    }

    // updates a key value to registry, only in current user
    public bool WriteRegistryObject(string subKey, string keyName, object value)
    {
      try
      {
        // current user
        Microsoft.Win32.RegistryKey keyCU = this.baseRegistryKey;
        // CreateSubKey opens the key if it exists, otherwise it creates the whole path. It throws
        // when access is denied, which returns false.
        Microsoft.Win32.RegistryKey regSubKey = keyCU.CreateSubKey(subKey);

        // write value to registry
        regSubKey.SetValue(keyName, value);
        return true;
      }
      catch (Exception)
      {
        // no writing rights or other error
        return false;
      }
    }

    // return all disciplines used in scheduler
    public IList<string> UsedDisciplines()
    {
      // Disciplines are always added in this fixed order, so callers get a stable sequence. A
      // missing flag counts as enabled.
      List<string> list = new List<string>();
      if (this.Ventilation)
      {
        list.Add("Ventilation");
      }

      if (this.HeatingAndPiping)
      {
        list.Add("HeatingAndPiping");
      }

      if (this.Sprinklers)
      {
        list.Add("Sprinklers");
      }

      if (this.Sewerage)
      {
        list.Add("Sewerage");
      }

      if (this.Electrical)
      {
        list.Add("Electrical");
      }

      if (this.TeleData)
      {
        list.Add("TeleData");
      }

      if (this.BuildingAutomation)
      {
        list.Add("BuildingAutomation");
      }

      if (this.Room)
      {
        list.Add("Room");
      }

      if (this.SystemDesigner)
      {
        list.Add("SystemDesigner");
      }

      if (this.CircuitDesigner)
      {
        list.Add("CircuitDesigner");
      }

      return list;
    }

  }
}

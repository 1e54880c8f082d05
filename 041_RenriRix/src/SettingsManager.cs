/*
 * Reads single settings from a per-user JSON file. Each call reads and parses the whole file
 * again, with no caching. A missing file returns false without logging, while a read or parse
 * failure is logged as a warning and also returns false.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using RenriRix.Enums;

namespace RenriRix
{
    /// <summary>The user's own settings, kept as JSON in %APPDATA%\RenriRix\settings.json.</summary>
    public static class SettingsManager
    {
        public static string SettingsFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenriRix", "settings.json");

        public static bool TryGetSetting(Setting setting, out string value)
        {
            value = null;
            try
            {
                if (!File.Exists(SettingsFile))
                    return false;
                // A key that is not in the file gives null, so the method returns false.
                value = (string)JObject.Parse(File.ReadAllText(SettingsFile))[setting.ToString()];
                return value != null;
            }
            catch (Exception ex)
            {
                Handlers.ErrorHandler.LogError($"Reading setting {setting} failed. {ex.Message}", ErrorLevel.WARNING);
                return false;
            }
        }
    }
}

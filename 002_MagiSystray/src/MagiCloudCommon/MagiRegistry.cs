/*
 * Stores the tray program's settings as string values under one HKCU key, with no caching: every
 * property get or set goes to the registry. Get opens the key read-only and gives null when the
 * key or value is missing. Set creates the key when needed. Booleans are stored as "1"/"0", times
 * in round-trip form and numbers in invariant culture. Missing or unparseable values fall back to
 * defaults. SetCulture maps the stored language onto the thread's UI culture.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace MagiCloudCommon
{
    /// <summary>
    /// The tray program's values under HKCU\Software\Welvidor Oy\MagiSystray. Every instance reads
    /// and writes the same key, so a value set through one instance is seen by all.
    /// </summary>
    public class MagiRegistry
    {
        public const string KeyPath = @"Software\Welvidor Oy\MagiSystray";

        /// <summary>
        /// SetCulture indexes its culture array by these members' positions, so the two lists must
        /// stay in the same order and length.
        /// </summary>
        public enum UILanguageEnum { English, French, German, Russian, Chinese, Spanish }

        /// <summary>
        /// Only the stored text "1" reads as true; a missing value reads as false.
        /// </summary>
        public bool NewsIsBeingShown { get => GetBool(nameof(NewsIsBeingShown)); set => Set(nameof(NewsIsBeingShown), value ? "1" : "0"); }
        public bool ShowNews { get => GetBool(nameof(ShowNews)); set => Set(nameof(ShowNews), value ? "1" : "0"); }
        /// <summary>
        /// A missing value reads as empty, and Set stores null as an empty string.
        /// </summary>
        public string Application { get => Get(nameof(Application)) ?? ""; set => Set(nameof(Application), value); }
        public string Platform { get => Get(nameof(Platform)) ?? ""; set => Set(nameof(Platform), value); }
        public string Version { get => Get(nameof(Version)) ?? ""; set => Set(nameof(Version), value); }
        public bool ApplicationIsMagiCloud => string.Equals(Application, "MagiCloud", StringComparison.OrdinalIgnoreCase);
        public bool PlatformIsAutoCAD => string.Equals(Platform, "AutoCAD", StringComparison.OrdinalIgnoreCase);

        public UILanguageEnum ActiveUILanguage
        {
            // A missing value, or text that is not a member name, gives English.
            get => Enum.TryParse(Get(nameof(ActiveUILanguage)), out UILanguageEnum language) ? language : UILanguageEnum.English;
            set => Set(nameof(ActiveUILanguage), value.ToString());
        }

        /// <summary>
        /// Setting null stores an empty string, which reads back as null.
        /// </summary>
        public DateTime? NewsLastCheckTime { get => GetTime(nameof(NewsLastCheckTime)); set => SetTime(nameof(NewsLastCheckTime), value); }
        /// <summary>
        /// With no stored value this falls back to InstallTime, and so to the current time if the
        /// installer never wrote one.
        /// </summary>
        public DateTime NewsLastShownTime { get => GetTime(nameof(NewsLastShownTime)) ?? InstallTime; set => SetTime(nameof(NewsLastShownTime), value); }
        /// <summary>Written by the installer; before it is set, the current time stands for it.</summary>
        public DateTime InstallTime => GetTime(nameof(InstallTime)) ?? DateTime.UtcNow;
        public int NewsCheckIntervalSeconds
        {
            // A missing or non-numeric value gives 86400 seconds, one day.
            get => int.TryParse(Get(nameof(NewsCheckIntervalSeconds)), out int seconds) ? seconds : 86400;
            set => Set(nameof(NewsCheckIntervalSeconds), value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The news feed named by the appSettings key rssFeedURL; a relative path is taken from the
        /// program's folder.
        /// </summary>
        public string RSSFeedURL
        {
            get
            {
                string url = ConfigurationManager.AppSettings.Get("rssFeedURL") ?? "";
                // An absolute URI is returned unchanged. A value such as "news.xml" is joined to
                // the program folder, and a missing key gives the folder itself.
                return Uri.IsWellFormedUriString(url, UriKind.Absolute) ? url : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
            }
        }

        /// <summary>Sets the thread's UI culture to the active UI language.</summary>
        public void SetCulture()
        {
            string[] cultures = { "en", "fr", "de", "ru", "zh-CN", "es" };
            // German is member 2, so it selects "de".
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultures[(int)ActiveUILanguage]);
        }

        private static string Get(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name)?.ToString();
            }
        }
        private static void Set(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value ?? "");
            }
        }
        private static bool GetBool(string name) => Get(name) == "1";
        private static DateTime? GetTime(string name) =>
            DateTime.TryParse(Get(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime time) ? time : null;
        private static void SetTime(string name, DateTime? time) => Set(name, time?.ToString("o", CultureInfo.InvariantCulture) ?? "");
    }
}

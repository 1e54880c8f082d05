/*
 * Holds the controller's process-wide settings as static groups. InitializeRuntime fills the
 * runtime group from the host's ControllerRuntimeInfo. Initialize has ConfigLoader read
 * ConfigServiceUrl from the settings file and download the configuration JSON through the active
 * proxy. It then passes the result to Apply, which copies it into the groups. Until a load
 * succeeds, the groups keep their initial values, which serve as fallbacks. ConfigData is the
 * shape the JSON is read into.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenriRix.Data;
using RenriRix.Data.Config;
using RenriRix.Data.Report;
using RenriRix.Enums;
using RenriRix.Exceptions;
using RenriRix.Factories;
using RenriRix.Handlers;

namespace RenriRix
{
    /// <summary>
    /// The controller's state: the runtime the host hands in (InitializeRuntime) and the
    /// configuration loaded from the cloud service (Initialize): endpoints, features, telemetry
    /// and report switches. The address of the configuration service is the setting
    /// ConfigServiceUrl in RenriRix.settings.json beside the assembly.
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// Looked up in the assembly's own folder by ConfigLoader.ConfigServiceUrl.
        /// </summary>
        public const string SettingsFileName = "RenriRix.settings.json";

        /// <summary>Set by the host while its code runs, so the resolvers act only then.</summary>
        public static bool IsInsideConnectCode { get; set; }

        /// <summary>
        /// Stays null unless InitializeRuntime gets a non-empty title; the about box uses it as its
        /// caption and first line.
        /// </summary>
        public static string DialogTitle { get; set; }

        /// <summary>
        /// Created once when the class is initialized, so it stays the same for the whole process.
        /// </summary>
        public static string SessionKey { get; } = Guid.NewGuid().ToString();

        public static string UserIdHash { get; } = HashUserName();

        /// <summary>
        /// Stays NotLoaded until Initialize runs; after that it is Online or Offline, according to
        /// the last load.
        /// </summary>
        public static ConfigLoadStatus ConfigLoadStatus { get; private set; } = ConfigLoadStatus.NotLoaded;

        /// <summary>Messages of the web page from this level on are shown to the user.</summary>
        public static ErrorLevel ShowWebErrorLevel { get; private set; } = ErrorLevel.ERROR;

        /// <summary>
        /// The groups are created with the class and have no setters, so only their members change
        /// and references to them stay valid.
        /// </summary>
        public static RuntimeSettings Runtime { get; } = new RuntimeSettings();
        public static CultureSettings Culture { get; } = new CultureSettings();
        public static FeatureSettings Feature { get; } = new FeatureSettings();
        public static TelemetrySettings Telemetry { get; } = new TelemetrySettings();
        public static ConfigLoader Loader { get; } = new ConfigLoader();
        public static EndpointSettings Endpoint { get; } = new EndpointSettings();
        public static DebugSettings Debug { get; } = new DebugSettings();
        public static ProxySettings Proxy { get; } = new ProxySettings();
        public static RegistrySettings Registry { get; } = new RegistrySettings();
        public static ReportSettings Report { get; } = new ReportSettings();
        public static PathSettings Path { get; } = new PathSettings();
        public static CloudApiSettings CloudApi { get; } = new CloudApiSettings();

        /// <summary>Takes the host's runtime information: titles, temp folder and the versions reported.</summary>
        public static void InitializeRuntime(ControllerRuntimeInfo info)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // Calling this is what marks the session as a Connect one; IsConnect is false
            // otherwise.
            Runtime.IsConnect = true;
            // A missing Application leaves the type Unknown, and Runtime.Connect below is then
            // null.
            Runtime.ControllerType = info.Application?.Type ?? AppType.Unknown;
            // Controller describes this assembly itself with the current UI culture, not the host
            // application.
            Runtime.Controller = new ReportApplicationInfo
            {
                Type = Runtime.ControllerType,
                Title = typeof(ConfigManager).Assembly.GetName().Name,
                Version = typeof(ConfigManager).Assembly.GetName().Version,
                Culture = CultureInfo.CurrentUICulture
            };
            Runtime.Connect = info.Application;
            Runtime.BelviLix = info.BelviLix;
            Runtime.Platform = info.Platform;
            Runtime.EOWPNamePrefix = info.EOWPNamePrefix;
            // Null or empty values keep the earlier title and temp folder.
            if (!string.IsNullOrEmpty(info.DialogTitle))
                DialogTitle = info.DialogTitle;
            // With TempDirName Foo, the path becomes Path.GetTempPath() combined with Foo.
            if (!string.IsNullOrEmpty(info.TempDirName))
                Path.GALSARENTempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), info.TempDirName);
        }

        /// <summary>
        /// Loads the configuration for the given versions from the cloud service. When the
        /// service can't be reached the fallback values stay in force, the status is Offline and
        /// the error is kept in Loader.LastConfigLoadGALSARENError.
        /// </summary>
        public static ConfigLoadStatus Initialize(ConfigParameter parameter)
        {
            // Each call reloads. A failed reload after a good one gives Offline and sets the
            // fallback flag, while the values Apply set earlier stay in place.
            ConfigLoadStatus = Loader.Load(parameter) ? ConfigLoadStatus.Online : ConfigLoadStatus.Offline;
            return ConfigLoadStatus;
        }

        /// <summary>
        /// Copies a downloaded configuration into the groups. Missing endpoints or features become
        /// empty, and an empty separator or a missing download id keeps the current value. The
        /// booleans, the public key and the web error level are overwritten with whatever the JSON
        /// held, or with ConfigData's defaults when absent. A null config throws, and Load counts
        /// that as a failed load.
        /// </summary>
        internal static void Apply(ConfigData config)
        {
            Endpoint.Urls = config.Endpoints ?? new Dictionary<string, string>();
            // Replacing the array drops the features of an earlier load instead of merging them.
            Feature.SetFeatures(config.Features ?? new JArray());
            Telemetry.EnableErrorMetrics = config.EnableErrorMetrics;
            if (!string.IsNullOrEmpty(config.MetricListValueSeparator))
                Telemetry.MetricListValueSeparator = config.MetricListValueSeparator;
            Report.IsErrorReportingEnabled = config.IsErrorReportingEnabled;
            Report.PublicKey = config.ReportPublicKey;
            Debug.EnableTrace = config.EnableTrace;
            ShowWebErrorLevel = config.ShowWebErrorLevel;
            CloudApi.DownloadApplicationId = config.DownloadApplicationId ?? CloudApi.DownloadApplicationId;
        }

        private static string HashUserName()
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserDomainName + "\\" + Environment.UserName));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        #region Settings groups

        /// <summary>
        /// Filled by InitializeRuntime; BelviLix and Platform can also be set from outside the
        /// assembly.
        /// </summary>
        public class RuntimeSettings
        {
            public bool IsConnect { get; internal set; }
            public AppType ControllerType { get; internal set; } = AppType.Unknown;
            public ReportApplicationInfo Controller { get; internal set; }
            public ReportApplicationInfo Connect { get; internal set; }
            public ReportApplicationInfo BelviLix { get; set; }
            public ReportApplicationInfo Platform { get; set; }
            public string EOWPNamePrefix { get; internal set; }
            /// <summary>
            /// True whenever the host reported a BelviLix application, even one with empty fields.
            /// </summary>
            public bool IsBelviLixUser => BelviLix != null;

            /// <summary>
            /// Read once, when the group is created, from Environment.OSVersion and the installed
            /// UI culture.
            /// </summary>
            public ReportOSInfo OperatingSystem { get; } = new ReportOSInfo
            {
                Name = Environment.OSVersion.VersionString,
                PlatformID = Environment.OSVersion.Platform.ToString(),
                Version = Environment.OSVersion.Version,
                ServicePack = Environment.OSVersion.ServicePack,
                Culture = CultureInfo.InstalledUICulture
            };
        }

        public class CultureSettings
        {
            public string DefaultLanguage => "en";
            /// <summary>
            /// Follows the thread's UI culture at each read; for example, fi-FI gives fi.
            /// </summary>
            public string CurrentLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            public string CurrentAreaCode
            {
                get
                {
                    try
                    {
                        // en-US gives US. A neutral culture such as en makes RegionInfo throw
                        // ArgumentException, so the area code is null then.
                        return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
                    }
                    catch (ArgumentException)
                    {
                        return null;
                    }
                }
            }
        }

        public class FeatureSettings
        {
            /// <summary>
            /// Kept as raw JSON so that each caller can read the features into its own type.
            /// </summary>
            private JArray features = new JArray();

            public FeatureData ActiveFeature { get; set; }
            public FeatureMetaData ActiveFeatureMetaData { get; set; }

            internal void SetFeatures(JArray value) => features = value;

            /// <summary>The configured features, each read as T (the caller's own feature type).</summary>
            public List<T> GetFeatures<T>()
            {
                // Converts the whole array on each call, so the result is a fresh list and
                // changing it does not touch the stored features.
                return features.ToObject<List<T>>();
            }

            public T GetFeature<T>(string key)
            {
                // Compares the Key value by ordinal equality and takes the first match; with no
                // match the result is default(T), for example null for FeatureData.
                var token = features.FirstOrDefault(f => (string)f["Key"] == key);
                return token == null ? default : token.ToObject<T>();
            }

            public FeatureData GetFeature(string key) => GetFeature<FeatureData>(key);
        }

        public class TelemetrySettings
        {
            public bool EnableErrorMetrics { get; internal set; }
            public string MetricListValueSeparator { get; internal set; } = ";";
        }

        public class EndpointSettings
        {
            /// <summary>
            /// Replaced as a whole by Apply; outside code reads it only through GetUrl.
            /// </summary>
            internal Dictionary<string, string> Urls { get; set; } = new Dictionary<string, string>();

            /// <summary>The URL configured under the key, or null.</summary>
            public string GetUrl(string key)
            {
                // A null key gives null instead of letting the dictionary throw; lookups are
                // case-sensitive under the default comparer.
                return key != null && Urls.TryGetValue(key, out string url) ? url : null;
            }

            /// <summary>
            /// The enum member's name is the key; for example, DalneNexUrl.DalneNexHelp looks up
            /// "DalneNexHelp".
            /// </summary>
            public string GetUrl(DalneNexUrl key) => GetUrl(key.ToString());

            public string GetDefaultHelpUrl() => GetUrl(DalneNexUrl.DalneNexHelp);

            public Uri GetDefaultHelpUri()
            {
                // Relative, empty or missing URLs give null.
                return Uri.TryCreate(GetDefaultHelpUrl(), UriKind.Absolute, out Uri uri) ? uri : null;
            }

            public string GetFeatureHelpUrl(string featureKey) => Feature.GetFeature(featureKey)?.HelpUrl;
        }

        public class DebugSettings
        {
            /// <summary>
            /// On by default, and ConfigData also defaults to on, so tracing stays on unless the
            /// configuration turns it off.
            /// </summary>
            public bool EnableTrace { get; internal set; } = true;
        }

        public class ProxySettings
        {
            public bool UseProxy => ActiveProxyInfo != null;
            /// <summary>
            /// Setting this makes UseProxy true. Each read of ActiveWebProxy builds a new WebProxy
            /// from it, and ConfigLoader uses that proxy for the download.
            /// </summary>
            public ProxyInfo ActiveProxyInfo { get; set; }

            /// <summary>The proxy set by the user, else the system's.</summary>
            public IWebProxy ActiveWebProxy => UseProxy ? new WebProxy(ActiveProxyInfo.Address, ActiveProxyInfo.Port) : WebRequest.DefaultWebProxy;
        }

        public class ProxyInfo
        {
            public string Address { get; set; }
            public int Port { get; set; }
        }

        public class RegistrySettings
        {
            /// <summary>
            /// Under HKEY_CURRENT_USER, so the preference is per Windows user.
            /// </summary>
            private const string KeyName = @"HKEY_CURRENT_USER\Software\Welvidor Oy\RenriRix";

            /// <summary>The user prefers RFA families to native products (registry value PreferRfa = 1).</summary>
            public bool PreferRfa
            {
                get
                {
                    try
                    {
                        // Only an int value equal to 1 counts. A missing key gives null and a
                        // missing value gives the default 0. A string "1" or a QWORD is also read
                        // as not preferred.
                        return Microsoft.Win32.Registry.GetValue(KeyName, "PreferRfa", 0) is int value && value == 1;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
        }

        public class ReportSettings
        {
            public bool IsErrorReportingEnabled { get; internal set; }
            public string PublicKey { get; internal set; }
        }

        public class PathSettings
        {
            /// <summary>
            /// Replaced by InitializeRuntime when the host gives a temp folder name.
            /// </summary>
            public string GALSARENTempPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RenriRix");
        }

        public class CloudApiSettings
        {
            internal string DownloadApplicationId { get; set; } = "belvilix19";

            /// <summary>The application id the product data is downloaded under.</summary>
            public string GetApplicationIdForDownload(ZenbeRixionInfo info)
            {
                // The comparison ignores case, so DALNENEX also maps to "dalnenex"; a null info
                // uses the configured id.
                return string.Equals(info?.Application, "dalnenex", StringComparison.OrdinalIgnoreCase) ? "dalnenex" : DownloadApplicationId;
            }
        }

        #endregion
    }

    /// <summary>The configuration as the cloud service returns it.</summary>
    internal class ConfigData
    {
        [JsonProperty("Endpoints")]
        public Dictionary<string, string> Endpoints { get; set; }

        [JsonProperty("Features")]
        public JArray Features { get; set; }

        [JsonProperty("EnableErrorMetrics")]
        public bool EnableErrorMetrics { get; set; }

        [JsonProperty("MetricListValueSeparator")]
        public string MetricListValueSeparator { get; set; }

        [JsonProperty("IsErrorReportingEnabled")]
        public bool IsErrorReportingEnabled { get; set; }

        [JsonProperty("ReportPublicKey")]
        public string ReportPublicKey { get; set; }

        /// <summary>
        /// Defaults to true when the JSON lacks the property, so Apply then keeps tracing on.
        /// </summary>
        [JsonProperty("EnableTrace")]
        public bool EnableTrace { get; set; } = true;

        /// <summary>
        /// Read by name through StringEnumConverter, for example "ERROR". An unknown name throws,
        /// which fails the whole load.
        /// </summary>
        [JsonProperty("ShowWebErrorLevel")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ErrorLevel ShowWebErrorLevel { get; set; } = ErrorLevel.ERROR;

        [JsonProperty("DownloadApplicationId")]
        public string DownloadApplicationId { get; set; }
    }

    /// <summary>Reads the settings file and loads the configuration from the cloud service.</summary>
    public class ConfigLoader
    {
        /// <summary>
        /// Null after a good load; set by a failed one and kept until the next success.
        /// </summary>
        public GALSARENException LastConfigLoadGALSARENError { get; private set; }

        /// <summary>True while the configuration could not be loaded and the fallback values are used.</summary>
        public bool UseConfigFallbackValues { get; private set; } = true;

        /// <summary>The configuration service's address (setting ConfigServiceUrl).</summary>
        public string ConfigServiceUrl
        {
            get
            {
                // Read on every access, so edits to the file take effect at the next load; a
                // missing file gives null.
                string file = System.IO.Path.Combine(Utils.AssemblyUtils.GetAssemblyDirectory(typeof(ConfigManager).Assembly), ConfigManager.SettingsFileName);
                if (!File.Exists(file))
                    return null;
                // A file that is not a JSON object throws; a missing property gives null.
                return (string)JObject.Parse(File.ReadAllText(file))["ConfigServiceUrl"];
            }
        }

        internal bool Load(ConfigParameter parameter)
        {
            try
            {
                // Thrown inside the try, so a missing address ends as an Offline load like any
                // other failure.
                string baseUrl = ConfigServiceUrl ?? throw new InvalidOperationException($"No ConfigServiceUrl in {ConfigManager.SettingsFileName}.");
                string url = baseUrl.TrimEnd('/') + "/api/connect/config"
                    + $"?ctrlver={Uri.EscapeDataString(Utils.AssemblyInfoHandler.AssemblyVersion.ToString(3))}"
                    + $"&connectver={Uri.EscapeDataString(parameter?.ConnectVersion?.ToString() ?? "")}"
                    + $"&belvilixver={Uri.EscapeDataString(parameter?.BelviLixVersion?.ToString() ?? "")}"
                    + $"&platform={Uri.EscapeDataString(parameter?.PlatformID ?? "")}"
                    + $"&platformver={Uri.EscapeDataString(parameter?.PlatformVersion?.ToString() ?? "")}";

                // Written to the error log as a trace of where the configuration comes from.
                ErrorHandler.LogError($"Loading configuration from '{url}'.");
                string json;
                // Uses the user's proxy when one is set, else the system default.
                using (var client = new WebClient { Proxy = ConfigManager.Proxy.ActiveWebProxy, Encoding = Encoding.UTF8 })
                {
                    json = client.DownloadString(url);
                }

                // A body that fails to deserialize throws before Apply, so the earlier values stay
                // and the load counts as failed.
                ConfigManager.Apply(JsonConvert.DeserializeObject<ConfigData>(json));
                UseConfigFallbackValues = false;
                LastConfigLoadGALSARENError = null;
                return true;
            }
            catch (Exception ex)
            {
                UseConfigFallbackValues = true;
                // Any exception, whether from the network, the file or the JSON, is wrapped as a
                // WarningConfigLoadFailed error and logged.
                LastConfigLoadGALSARENError = GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.WarningConfigLoadFailed, ex);
                ErrorHandler.LogError(LastConfigLoadGALSARENError);
                return false;
            }
        }
    }
}

/*
 * Holds the per-customer configuration of the CAD plugin, with helpers that resolve file paths and
 * registry settings from it. On its first call, CreateCustomerData builds the one shared instance
 * kept in CustomerSpecificData, and later calls return that same instance unchanged. Other code
 * such as HelpManager reads that property. The path helpers combine ApplicationName and Customer
 * with well-known Windows folders and create missing directories. The registry helpers read values
 * under PluginRegistryKey in HKEY_LOCAL_MACHINE and fall back to caller defaults when something is
 * missing or fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Microsoft.Win32;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Extensions;

namespace BelviLix.Plugins.Models
{
    public class CustomerData
    {
        /// <summary>
        /// Set only by CreateCustomerData, so it stays null until that method runs; the public
        /// constructor never assigns it.
        /// </summary>
        public static CustomerData CustomerSpecificData { get; private set; }

        public string ApplicationName { get; set; }
        public string ApplicationNameAndVersion => ApplicationName + " " + PluginAppVersion.ToStringType(".", 1);
        public string XRecordApplicationName { get; set; }
        public string XRecordVariableName { get; set; }
        public Dictionary<string, string> XRecordData { get; set; } = new Dictionary<string, string>();
        public List<string> SchemaNames { get; set; } = new List<string>();
        public bool StoreProductMetaData { get; set; }

        public string XMLDownloadUrl { get; set; }
        public string ApiUrl { get; set; }
        public string WebApplicationUrl { get; set; }
        public string LogOutAddress { get; set; }
        public bool ServerInvokes { get; set; }
        public string Customer { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerName { get; set; }
        public string ModuleName { get; set; }
        public string QpdDBFilename { get; set; }
        public Guid SessionGuid { get; set; }
        public string Application_CUIX_Filename { get; set; }
        public string RegistryFolder { get; set; }
        public Image Logo { get; set; }
        public string ArrowRightExhaust { get; set; }
        public string ArrowRightExtract { get; set; }
        public string ArrowRightOutdoor { get; set; }
        public string ArrowRightSupply { get; set; }
        public System.Windows.Media.Color? SupplySystemColor { get; set; }
        public System.Windows.Media.Color? OutdoorSystemColor { get; set; }
        public System.Windows.Media.Color? ExtractSystemColor { get; set; }
        public System.Windows.Media.Color? ExhaustSystemColor { get; set; }
        public string PluginRegistryKey { get; set; }
        public string ConfiguratorWebAppUrlRegValue { get; set; }
        public string ConfiguratorApiUrlRegValue { get; set; }
        /// <summary>
        /// The private setter means this is always the list created in a constructor, so callers
        /// add to it rather than replace it.
        /// </summary>
        public List<CommandData> Commands { get; private set; }
        public DxfConverterSettings DxfConverterSettings { get; set; }
        public string QPDExcludeApplicationValue { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other boolean settings, which start false.
        /// </summary>
        public bool AddToMCDataSet { get; set; } = true;
        public Version PluginAppVersion { get; set; }
        public bool SupportMcDatabaseProducts { get; set; }
        public string SymbolDbPath { get; set; }
        public List<string> SupportedProductClasses { get; set; } = new List<string>();
        public string Language { get; set; }
        public string SharedParamFilename { get; set; }
        public string SharedParamGroupName { get; set; }

        public string RegisterUrl { get; set; }
        public string ForgotPasswordUrl { get; set; }

        public bool AllowMultiBoundarySpaceSelection { get; set; }
        public CADSelToolProjectLink ProjectLinkInfo { get; set; }
        public bool SelToolProjectCopyingEnabled { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public string WindowTitle { get; set; }

        public PlatformSettings PlatformSettings { get; set; }
        public bool UseNewInsertProductsView { get; set; }

        public string AppTempPath { get; set; }

        /// <summary>
        /// Gives the name fields empty strings and creates fresh Commands and DxfConverterSettings,
        /// but leaves the arrow image names null and does not register the instance as
        /// CustomerSpecificData.
        /// </summary>
        public CustomerData()
        {
            ApplicationName = string.Empty;
            XRecordApplicationName = string.Empty;
            XRecordVariableName = string.Empty;
            Customer = string.Empty;
            Application_CUIX_Filename = string.Empty;
            Commands = new List<CommandData>();
            DxfConverterSettings = new DxfConverterSettings();
        }

        /// <summary>
        /// Used only by CreateCustomerData: ManufacturerName starts equal to the customer, and the
        /// four arrow image file names get fixed defaults.
        /// </summary>
        private CustomerData(string customer, string applicationName)
        {
            Customer = customer;
            ApplicationName = applicationName;
            ManufacturerName = customer;
            Commands = new List<CommandData>();
            DxfConverterSettings = new DxfConverterSettings();
            ArrowRightSupply = "arrow_right_supply.png";
            ArrowRightOutdoor = "arrow_right_outdoor.png";
            ArrowRightExtract = "arrow_right_extract.png";
            ArrowRightExhaust = "arrow_right_exhaust.png";
        }

        public static CustomerData CreateCustomerData(string customer, string applicationName)
        {
            return CreateCustomerData(customer, applicationName, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// The first call wins: once CustomerSpecificData is set, every argument of later calls is
        /// ignored, so any code that needs different names must run before the first call. The
        /// first call also creates a new temp directory on disk through NewAppTempPath.
        /// </summary>
        public static CustomerData CreateCustomerData(string customer, string applicationName, string xrecordApplicationName, string xrecordVariableName, string cuixFilename)
        {
            if (CustomerSpecificData == null)
            {
                CustomerSpecificData = new CustomerData(customer, applicationName)
                {
                    Application_CUIX_Filename = cuixFilename,
                    XRecordApplicationName = xrecordApplicationName,
                    XRecordVariableName = xrecordVariableName,
                    AppTempPath = NewAppTempPath(applicationName)
                };
            }

            return CustomerSpecificData;
        }

        /// <summary>
        /// Builds TMP\appName\guid from the user-level TMP variable, or from c:\temp when that
        /// variable is empty or unset. It retries with a new GUID while the folder exists, so each
        /// call returns a newly created directory that was not in use before.
        /// </summary>
        public static string NewAppTempPath(string appName)
        {
            string dir;
            do
            {
                // EnvironmentVariableTarget.User reads the stored user setting, not the process
                // environment, so a TMP changed only for this process is not seen.
                var localTemp = Environment.GetEnvironmentVariable("TMP", EnvironmentVariableTarget.User);
                dir = Path.Combine(!string.IsNullOrEmpty(localTemp) ? localTemp : @"c:\temp", appName, Guid.NewGuid().ToString());
            } while (Directory.Exists(dir));
            // CreateDirectory also creates a missing appName parent folder; any failure here, such
            // as denied access, propagates to the caller.
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Gets the absolute file path for the CUIX file stored in the user's common documents folder.
        // The CUIX name should match with the one defined in CustomerData.
        public string GetCUIXFilePath()
        {
            // Checks four places in order and returns the first file that exists:
            // CommonApplicationData\Customer\ApplicationName,
            // CommonApplicationData\ApplicationName, ProgramFiles\ApplicationName, then the folder
            // above the installation directory. The last candidate is returned without an
            // existence check, so the path may not exist.
            var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(applicationData, Customer + @"\" + ApplicationName + @"\" + Application_CUIX_Filename);
            if (!File.Exists(path))
            {
                applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                path = Path.Combine(applicationData, ApplicationName + @"\" + Application_CUIX_Filename);
                if (!File.Exists(path))
                {
                    applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    path = Path.Combine(applicationData, ApplicationName + @"\" + Application_CUIX_Filename);
                    if (!File.Exists(path))
                    {
                        path = GetDebugModeCuixFilePath(Application_CUIX_Filename);
                    }
                }
            }

            return path;
        }

        // Gets the absolute file path for the CUIX file stored in the parent folder of the installation directory.
        // The CUIX name should match with the one defined in CustomerData.
        // This needs to be used only in development.
        private string GetDebugModeCuixFilePath(string filename)
        {
            // Built by string concatenation with \..\, so the result keeps the unresolved parent
            // segment, for example InstallDir\..\menu.cuix.
            return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\..\\" + filename;
        }

        // Gets the absolute file path for the file given as input from the local application data folder.
        // The local application environment is built if not existant.
        public string GetApplicationLocalDataFilePath(string filename)
        {
            // The result is LocalApplicationData\ApplicationName, plus \filename when filename is
            // non-empty; with an empty filename the folder path itself comes back.
            var localApplicationData = new System.Text.StringBuilder();

            localApplicationData.Append(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            localApplicationData.Append(@"\");
            localApplicationData.Append(ApplicationName);

            try
            {
                if (!Directory.Exists(localApplicationData.ToString()))
                {
                    Directory.CreateDirectory(localApplicationData.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure to create the directory is rethrown as ApplicationException carrying
                // only the original message; the original exception is not attached as inner
                // exception.
                throw new ApplicationException(ex.Message);
            }

            // Only the folder is ensured; the file itself is neither created nor checked.
            if (!string.IsNullOrEmpty(filename))
            {
                localApplicationData.Append(@"\");
                localApplicationData.Append(filename);
            }

            return localApplicationData.ToString();
        }

        // Gets the absolute file path for the file stored in application's %temp% folder.
        // The application's temporary environment is built if not existant.
        public string GetApplicationTempFilePath(string fileName = "")
        {
            // GetTempPath ends with a separator, so plain concatenation gives
            // temp\ApplicationName. This folder is separate from AppTempPath, which is built from
            // the user TMP variable plus a GUID subfolder.
            string dir = Path.GetTempPath() + ApplicationName;

            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch (Exception)
            {
                // Returns an empty string instead of throwing when the folder cannot be created,
                // so callers must test for empty before using the result.
                return string.Empty;
            }
            // With the default empty fileName, Path.Combine returns the folder path itself.
            return Path.Combine(dir, fileName);
        }

        // Clears the application's temporary files in the %temp% folder.
        public void ApplicationTempFilesClear()
        {
            try
            {
                // Targets the same temp\ApplicationName folder that GetApplicationTempFilePath
                // creates.
                string dir = Path.GetTempPath() + ApplicationName;

                if (Directory.Exists(dir))
                {
                    // Subfolders are deleted recursively first. An exception from any of them ends
                    // the whole cleanup there, leaving later folders and all files in place.
                    foreach (var directory in Directory.GetDirectories(dir))
                    {
                        Directory.Delete(directory, true);
                    }

                    // Files are removed afterwards one by one, skipping those another process
                    // holds open.
                    DeleteAllUnlockedFiles(dir);
                }
            }
            catch (Exception)
            {
                //File can be locked by other CAD application.
            }
        }

        public string GetApplicationNameVersion()
        {
            Version version = InstallationInfo.GetInstance().GetApplicationVersion();
            return string.Format("{0} {1}.{2}.{3}", ApplicationName, version.Major, version.Minor, version.Build);
        }

        public string GetConfiguratorUrl(string configuratorUrl)
        {
            // Looks up the value named by ConfiguratorWebAppUrlRegValue, with the given URL as
            // fallback.
            return GetPluginRegistryValue(ConfiguratorWebAppUrlRegValue, configuratorUrl);
        }

        /// <summary>
        /// Returns defaultValue when PluginRegistryKey or valueName is blank, when the key or value
        /// is absent, when the value is blank, or when the value is not a string, because the
        /// failed cast is swallowed by the catch.
        /// </summary>
        public string GetPluginRegistryValue(string valueName, string defaultValue = "")
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PluginRegistryKey) &&
                    !string.IsNullOrWhiteSpace(valueName))
                {
                    using (var key =
                        Registry.LocalMachine.OpenSubKey(PluginRegistryKey))
                    {
                        if (key != null)
                        {
                            object value = key.GetValue(valueName);
                            if (value != null)
                            {
                                string val = (string)value;
                                return !string.IsNullOrWhiteSpace(val) ? val : defaultValue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns "en-EN" only when reading throws; a missing or empty registry value yields an
        /// empty string, not the fallback.
        /// </summary>
        [Obsolete("Use GetPluginUiLanguageCode function instead.")]
        public string GetUiLanguageCode(string regPath, string regValue)
        {
            var lang = string.Empty;
            try
            {
                lang = GetStringRegistryValue(regPath, regValue);
            }
            catch (Exception)
            {
                return "en-EN";
            }

            return lang;
        }

        /// <summary>
        /// On success the result, whether the registry value or the default, is also stored in
        /// Language. If reading throws, the default is returned and Language is left unchanged.
        /// </summary>
        public string GetPluginUiLanguageCode(string valueName, string defaultValue = "en-EN")
        {
            string lang = defaultValue;
            try
            {
                // The value is read twice, once to test for null and once to use it.
                if (WinRegistryReader.GetRegistryValueData<string>(PluginRegistryKey, valueName) !=
                    null)
                {
                    lang = WinRegistryReader.GetRegistryValueData<string>(PluginRegistryKey, valueName);
                }
            }
            catch (Exception)
            {
                return lang;
            }

            Language = lang;
            return lang;
        }

        [Obsolete("Use WinRegistryReader.GetRegistryValueData function instead.")]
        public string GetStringRegistryValue(string regPath, string regValueField)
        {
            var value = string.Empty;

            if (!string.IsNullOrWhiteSpace(regPath) && !string.IsNullOrWhiteSpace(regValueField))
            {
                using (var key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key != null)
                    {
                        object val = key.GetValue(regValueField);

                        if (val != null)
                        {
                            value = (string)val;
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Same lookup as GetPluginRegistryValue but for ConfiguratorApiUrlRegValue: a non-blank
        /// registry string replaces apiUrl, and in every other case apiUrl comes back unchanged.
        /// </summary>
        public string GetApiUrl(string apiUrl)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PluginRegistryKey) &&
                    !string.IsNullOrWhiteSpace(ConfiguratorApiUrlRegValue))
                {
                    using (var key =
                        Registry.LocalMachine.OpenSubKey(PluginRegistryKey))
                    {
                        if (key != null)
                        {
                            object value = key.GetValue(ConfiguratorApiUrlRegValue);
                            if (value != null)
                            {
                                string val = (string)value;
                                if (!string.IsNullOrWhiteSpace(val))
                                {
                                    apiUrl = val;
                                }
                                return apiUrl;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return apiUrl;
            }

            return apiUrl;
        }

        /// <summary>
        /// The manufacturer must equal ManufacturerName exactly, including case, while the class is
        /// compared case-insensitively under the current culture. An empty SupportedProductClasses
        /// always gives false.
        /// </summary>
        public bool IsDBProductSupportedByPlugin(string manufacturer, string className)
        {
            if (ManufacturerName == manufacturer && SupportedProductClasses.Exists((string qpdClass) => qpdClass.Equals(className, System.StringComparison.CurrentCultureIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A file counts as locked when it cannot be opened for read-write with no sharing. Only
        /// IOException counts, so other errors such as missing permission propagate. The test
        /// stream is closed in finally before the method returns.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null) stream.Close();
            }
            return false;
        }
        /// <summary>
        /// A file can become locked between the check and File.Delete; the delete then throws, and
        /// the catch in ApplicationTempFilesClear ends the cleanup.
        /// </summary>
        private void DeleteAllUnlockedFiles(string dir)
        {
            var fileNames = Directory.GetFiles(dir);
            foreach (var fileName in fileNames)
            {
                if (!IsFileLocked(new FileInfo(fileName)))
                {
                    File.Delete(fileName);
                }
            }
        }
    }
}

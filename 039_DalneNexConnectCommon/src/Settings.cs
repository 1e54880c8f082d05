/*
 * Shared settings types of the modules. They are a settings base, the ribbon placement of a module
 * and a button's help link. Classes derived from the base implement Initialize;
 * InitializeCommonSettings stores the update flag and sets the initialized state.
 */
using System.Collections.Generic;

namespace DalneNex.Connect.Common
{
    public enum CADPlatForm
    {
        Unknown,
        AutoCAD
    }

    /// <summary>Settings every module keeps: its name, type and platform, and the update check.</summary>
    public abstract class CommonSettings
    {
        public enum ApplicationType
        {
            AutoCAD,
            AddIn,
            AutocadWelvidor,
            Development,
            FenmeRen,
            MagiCloud,
            Product,
            SpecificManufacturer
        }

        /// <summary>
        /// Set only by InitializeCommonSettings; IsInitialized reads it, and a derived class may
        /// override IsInitialized to add its own checks.
        /// </summary>
        protected bool CommonSettingsInitialized;

        public virtual bool IsInitialized => CommonSettingsInitialized;

        public string AppName { get; set; }

        public ApplicationType AppType { get; set; }

        public string ManufacturerName { get; set; }

        public bool PlainUseSupported { get; set; }

        public CADPlatForm Platform { get; set; }

        public UpdateChecker PluginUpdater { get; set; }

        public string CacheFolder { get; set; }

        public bool CheckForUpdates { get; set; }

        /// <summary>
        /// The parameterless form runs the derived Initialize with the update check turned off and
        /// no extra parameters.
        /// </summary>
        public void Initialize() => Initialize(false);

        public abstract void Initialize(bool checkForUpdates, params object[] parameters);

        /// <summary>
        /// Until this runs, IsInitialized stays false unless a derived class overrides it.
        /// </summary>
        public void InitializeCommonSettings(bool checkForUpdates)
        {
            CheckForUpdates = checkForUpdates;
            CommonSettingsInitialized = true;
        }
    }

    /// <summary>The ribbon place of a module: its tabs and its panel.</summary>
    public class UISettings
    {
        public string TabName { get; set; }

        public List<string> TabNames { get; set; } = new List<string>();

        public string PanelName { get; set; }

        public string AssemblyName { get; set; }
    }

    /// <summary>A help page of a button.</summary>
    public class ButtonHelp
    {
        public string Path { get; set; }

        /// <summary>
        /// Only an absolute, well-formed URI counts; a relative path or a null Path gives false.
        /// </summary>
        public bool IsValid() => System.Uri.IsWellFormedUriString(Path, System.UriKind.Absolute);
    }
}

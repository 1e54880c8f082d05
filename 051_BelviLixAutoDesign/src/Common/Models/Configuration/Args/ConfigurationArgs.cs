/*
 * Plain settings bag for configuration: the four application infos, temp path, logging type and
 * file, registry access, GUI flag and dialog technology.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Args
{
    internal class ConfigurationArgs
    {
        #region Properties

        public IApplicationInfo CurrentApp { get; set; }
        /// <summary>
        /// Each application info is a separate slot; none is derived from CurrentApp.
        /// </summary>
        public IApplicationInfo MADAPI { get; set; }
        public IApplicationInfo DesignApp { get; set; }
        public IApplicationInfo PlatformApp { get; set; }

        public string TempPath { get; set; }

        public Enums.LogType LogType { get; set; }

        public string LogFile { get; set; }

        public bool HasWindowsRegistryAccess { get; set; }

        public bool IsGUIEnabled { get; set; }

        public Enums.DialogTechType DialogTechUsed { get; set; }

        #endregion
    }
}

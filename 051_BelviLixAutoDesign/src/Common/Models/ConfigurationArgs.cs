/*
 * Groups configuration values: the current, design and platform application info, the log type and
 * file, and the dialog technology in use. It has no behavior of its own.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models
{
    internal class ConfigurationArgs
    {
        public IApplicationInfo CurrentApp { get; set; }
        public IApplicationInfo DesignApp { get; set; }
        public IApplicationInfo PlatformApp { get; set; }

        public LogType LogType { get; set; }
        public string LogFile { get; set; }
        public DialogTechType DialogTechUsed { get; set; }
    }
}

/*
 * Per-feature configuration record with keys, icon, display name and enabled or visible flags.
 */
using System.Diagnostics;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online
{
    /// <summary>
    /// Shows module key, feature key and the three flags in the debugger.
    /// </summary>
    [DebuggerDisplay("{ModuleKey} {Key}: {IsEnabled} {IsVisible} {IsEnabledByDefault}")]
    internal class MADFeatureConfiguration : IFeatureConfiguration
    {
        public string Key { get; set; }
        public string HelpKey { get; set; }
        public string ModuleKey { get; set; }
        public string IconUrl { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsEnabledByDefault { get; set; }
        public bool IsVisible { get; set; }
        public string FeatureDisplayName { get; set; }
    }
}

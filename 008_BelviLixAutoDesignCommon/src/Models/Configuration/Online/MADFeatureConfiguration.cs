/*
 * Describes one feature by key, help key, module key, icon URL and display name, with flags for
 * enabled, enabled-by-default and visible state.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using Newtonsoft.Json;
using System.Diagnostics;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online
{
    /// <summary>
    /// Shows module key, key and the three flags in the debugger.
    /// </summary>
    [DebuggerDisplay("{ModuleKey} {Key}: {IsEnabled} {IsVisible} {IsEnabledByDefault}")]
    public class MADFeatureConfiguration : IFeatureConfiguration
    {
        public string? Key { get; set; }

        public string? HelpKey { get; set; }

        public string? ModuleKey { get; set; }

        public string? IconUrl { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsEnabledByDefault { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// User displayable feature name, which is localized.
        /// </summary>
        public string? FeatureDisplayName { get; set; }
    }
}

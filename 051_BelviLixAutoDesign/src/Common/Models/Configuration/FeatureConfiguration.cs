/*
 * Holds data describing one feature: its keys, help and group references, manufacturer details and
 * image URLs. It also carries flags for enablement, visibility, plain endpoint and token use, and
 * has no logic attached.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System.Diagnostics;

namespace BelviLix.AutoDesign.Common.Models.Configuration
{
    /// <summary>
    /// In the debugger, the module key and feature key are shown first, then the three state flags
    /// in this order.
    /// </summary>
    [DebuggerDisplay("{ModuleKey} {Key}: {IsEnabled} {IsVisible} {IsEnabledByDefault}")]
    public class FeatureConfiguration : IFeatureConfiguration
    {
        public string Key { get; set; }
        public string HelpKey { get; set; }
        public string FeatureGroupKey { get; set; }
        public string FeatureStackKey { get; set; }
        public string ModuleKey { get; set; }
        public string ManufacturerName { get; set; }
        public string IconUrl { get; set; }
        public string ManufacturerLogoUrl { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsEnabledByDefault { get; set; }
        public bool IsVisible { get; set; }
        public bool HasPlainEndpoint { get; set; }
        public bool UseToken { get; set; }

        /// <summary>
        /// Internal, so only code within this assembly can read or set it.
        /// </summary>
        internal bool IsPureControllerOnly { get; set; }
        public string FeatureName { get; set; }
    }
}

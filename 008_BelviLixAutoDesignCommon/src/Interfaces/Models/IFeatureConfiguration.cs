/*
 * Read-only settings for one feature: its keys, plus enabled, enabled-by-default and visible
 * flags.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IFeatureConfiguration
    {
        string Key { get; }
        string HelpKey { get; }
        string ModuleKey { get; }
        bool IsEnabled { get; }
        bool IsEnabledByDefault { get; }
        bool IsVisible { get; }
    }
}

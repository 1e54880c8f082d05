/*
 * Module abbreviation that prefixes this module's error codes and resource keys.
 */
namespace BelviLix.AutoDesign.Feedback.Module
{
    internal static class StaticValues
    {
        internal const string CurrentModuleAbbreviation = "FEED";
    }
}

/*
 * Holds the module abbreviation that prefixes error codes and resource keys.
 */
namespace SyveRia.Adapter.Module
{
    internal static class StaticValues
    {
        internal const string CurrentModuleAbbreviation = "GEN1ADPT";
    }
}

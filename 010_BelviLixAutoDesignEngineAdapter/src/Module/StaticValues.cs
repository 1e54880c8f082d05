/*
 * Holds this module's abbreviation as an internal compile-time constant.
 */
namespace BelviLix.AutoDesign.Engine.Adapter.Module
{
    internal static class StaticValues
    {
        internal const string CurrentModuleAbbreviation = "GEN2ADPT";
    }
}

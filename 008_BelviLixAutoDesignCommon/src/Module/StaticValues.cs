/*
 * Holds the module abbreviation constant for this library.
 */
namespace BelviLix.AutoDesign.Common.Module
{
    internal static class StaticValues
    {
        internal const string CurrentModuleAbbreviation = "COMM";
    }
}

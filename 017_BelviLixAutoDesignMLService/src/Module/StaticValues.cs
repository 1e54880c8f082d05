/*
 * Holds the abbreviation used to prefix this module's resource keys.
 */
namespace BelviLix.AutoDesign.ML.Service.Module;

internal static class StaticValues
{
    internal const string CurrentModuleAbbreviation = "MLSRV";
}

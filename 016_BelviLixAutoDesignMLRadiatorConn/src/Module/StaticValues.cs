/*
 * Holds a module abbreviation constant, visible only within this assembly.
 */
namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Module;

internal static class StaticValues
{
    internal const string CurrentModuleAbbreviation = "MLRADS";
}

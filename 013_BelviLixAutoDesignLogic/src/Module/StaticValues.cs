/*
 * Holds the module abbreviation used in this module's error tags and resource keys.
 */
namespace BelviLix.AutoDesign.Logic.Module
{
    internal static class StaticValues
    {
		#region Constants

		internal const string CurrentModuleAbbreviation = "LOGIC";

		#endregion
	}
}

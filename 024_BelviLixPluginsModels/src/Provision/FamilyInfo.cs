/*
 * Plain record of a family's name, file path and type, with no behavior.
 */
namespace BelviLix.Plugins.Models.Provision
{
	// ReSharper disable once InconsistentNaming
	public class FamilyInfo
	{
		public string Name { get; set; }

		public string FilePath { get; set; }

		public FamilyType Type { get; set; }
	}
}

// Kind of a provision's family file.
namespace BelviLix.Plugins.Models.Provision
{
	public enum FamilyType
	{
	}
}

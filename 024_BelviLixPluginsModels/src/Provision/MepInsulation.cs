/*
 * Plain data for an element's insulation: identifiers, codes, description, material and coating
 * codes and a thickness in millimeters, with no logic.
 */
namespace BelviLix.Plugins.Models.Provision
{
#pragma warning disable 1591
	public class MepInsulation
	{
		public string UniqueId { get; set; }
		
		public string Code { get; set; }

		public string Description { get; set; }

		public string NationalCode { get; set; }

		public string MaterialCode { get; set; }

		public string CoatingMaterialCode { get; set; }

		public double ThicknessMm { get; set; }
	}
#pragma warning restore 1591
}

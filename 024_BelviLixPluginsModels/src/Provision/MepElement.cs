/*
 * Describes an MEP element for JSON output: its numeric Id is never written, and insulation and
 * angle are left out when null, so only set optional values appear.
 */
namespace BelviLix.Plugins.Models.Provision
{
	using Newtonsoft.Json;
#pragma warning disable 1591
	public class MepElement
	{
		[JsonIgnore]
		public long Id { get; set; }

		public string UniqueId { get; set; }

		public string Category { get; set; }

		public string Description { get; set; }
		
		public string MaterialCode { get; set; }

		public ProvisionMepSize Size { get; set; }

		public MepInsulation Insulation { get; set; }

		public double? AngleDeg { get; set; }

		public bool ShouldSerializeInsulation()
		{
			return Insulation != null;
		}

		public bool ShouldSerializeAngleDeg()
		{
			return AngleDeg.HasValue;
		}
	}
#pragma warning restore 1591
}

/*
 * Holds a material density in kilograms per cubic meter, written only when non-zero.
 */
namespace BelviLix.Plugins.Models.Provision
{
#pragma warning disable 1591
	public class ProvisionStructuralAsset
	{
		public double DensityKgM3 { get; set; }

		public bool ShouldSerializeDensityKgM3()
		{
			return DensityKgM3 != 0;
		}
	}
#pragma warning restore 1591
}

namespace BelviLix.Plugins.Models.Provision
{
#pragma warning disable 1591
	public class StructuralElement
	{
		public string UniqueId { get; set; }

		public string Name { get; set; }

		public string MaterialName { get; set; }

		public string MaterialCategory { get; set; }

		public string MaterialClass { get; set; }

		public string FireRating { get; set; }

		public ProvisionStructuralAsset StructuralAsset { get; set; }

		/// <summary>
		/// Returns false when StructuralAsset is null; the asset is written only when it has a density.
		/// </summary>
		public bool ShouldSerializeStructuralAsset()
		{
			return StructuralAsset != null && StructuralAsset.ShouldSerializeDensityKgM3();
		}
	}
#pragma warning restore 1591
}

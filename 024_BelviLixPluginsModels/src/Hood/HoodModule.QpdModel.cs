namespace BelviLix.Plugins.Models.Hood
{
	using System.Xml.Serialization;

	public partial class HoodModule
	{
		[XmlElement("qpd_name")]
		public string QpdName { get; set; }

		[XmlElement("qmodel_id")]
		public string QmodelId { get; set; }

		// HasSupplyDevice is the one in HoodModule.cs, computed from the supply connections.
	}
}

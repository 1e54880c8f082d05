namespace BelviLix.Plugins.Models.Hood
{
	using System.Xml.Serialization;

	public class HoodModule
	{
		[XmlElement("qpd_name")]
		public string QpdName { get; set; }

		[XmlElement("qmodel_id")]
		public string QmodelId { get; set; }

		[XmlElement("has_supply_device")]
		public bool HasSupplyDevice { get; set; }
	}
}

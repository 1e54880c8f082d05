/*
 * Holds dimensioning data (function, nominal size, flow range and pressure-drop range) for both
 * XML and JSON. Pressure drops are stored in pascals; the kilopascal properties convert on get and
 * set, and are written out only after their setter has been called, which the private fields
 * track.
 */
namespace BelviLix.Plugins.Models.Piping
{
	using System.Xml.Serialization;
	using Newtonsoft.Json;

	public class HeatingCoolingDimData
	{
		/// <summary>
		/// -1 marks that the kilopascal setter was never called, so the matching ShouldSerialize
		/// method leaves that element out.
		/// </summary>
		private float dpMinKpa = -1;
		private float dpMaxKpa = -1;

		public HeatingCoolingDimData()
		{
		}

		/// <summary>
		/// Copies the pascal values only, so the copy's tracking fields stay -1 and its kilopascal
		/// elements are not serialized even if the source's were.
		/// </summary>
		public HeatingCoolingDimData(HeatingCoolingDimData dimData)
		{
			Function = dimData.Function;
			Dn = dimData.Dn;
			FlowMinLs = dimData.FlowMinLs;
			FlowMaxLs = dimData.FlowMaxLs;
			DpMinPa = dimData.DpMinPa;
			DpMaxPa = dimData.DpMaxPa;
		}

		[XmlElement("flow_min_ls")]
		[JsonProperty("flow_min_ls")]
		public float FlowMinLs { get; set; }

		[XmlElement("flow_max_ls")]
		[JsonProperty("flow_max_ls")]
		public float FlowMaxLs { get; set; }

		[XmlElement("dp_min_pa")]
		[JsonProperty("dp_min_pa")]
		public float DpMinPa { get; set; }

		[XmlElement("dp_max_pa")]
		[JsonProperty("dp_max_pa")]
		public float DpMaxPa { get; set; }

		[XmlElement("dp_min_kpa")]
		[JsonProperty("dp_min_kpa")]
		public float DpMinKpa
		{
			get { return DpMinPa / 1000f; }
			set
			{
				dpMinKpa = value;
				// Example: setting 12.5 kPa stores 12500 Pa, and the getter returns 12500 / 1000 =
				// 12.5; whichever of the pascal or kilopascal value is assigned last decides
				// DpMinPa.
				DpMinPa = value * 1000f;
			}
		}

		[XmlElement("dp_max_kpa")]
		[JsonProperty("dp_max_kpa")]
		public float DpMaxKpa
		{
			get { return DpMaxPa / 1000f; }
			set
			{
				dpMaxKpa = value;
				// Same conversion as the minimum: 8 kPa stores 8000 Pa.
				DpMaxPa = value * 1000f;
			}
		}

		[XmlElement("dn")]
		[JsonProperty("dn")]
		public short Dn { get; set; }

		[XmlElement("function")]
		[JsonProperty("function")]
		public short Function { get; set; }

		public bool ShouldSerializeDpMinKpa()
		{
			return dpMinKpa != -1;
		}

		public bool ShouldSerializeDpMaxKpa()
		{
			return dpMaxKpa != -1;
		}
	}
}

/*
 * Describes a kitchen hood read from or written to XML under a hood root; only its modules and
 * product code are serialized, and the sizes, system ids, streams and database fields are ignored
 * and live only in memory. The constructor fills the extract and supply part class names from the
 * two constants and zeroes the sizes and system ids. For statistics, the product class always
 * names the extract type and adds the supply type when any module has a supply device, while the
 * custom class is fixed.
 */
using BelviLix.Plugins.Statistics;

namespace BelviLix.Plugins.Models.Hood
{
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using System.IO;
	using System.Linq;

	[XmlRoot("hood")]
	public class Hood : IStatistics
	{
		public const string ExtractTypeClassName = "dExtractType";
		public const string SupplyTypeClassName = "dSupplyType";

		public Hood()
		{
			ExtractPartClassName = ExtractTypeClassName;
			SupplyPartClassName = SupplyTypeClassName;
			ExtractSystemId = 0;
			SupplySystemId = 0;
			WidthWithExtensions = 0;
			WidthWithoutExtensions = 0;
			Depth = 0;
			Height = 0;
		}

		[XmlArray("hood_modules")]
		[XmlArrayItem(typeof(HoodModule), ElementName = "hood_module")]
		public List<HoodModule> HoodModules { get; set; }

		[XmlElement("product_code")]
		public string ProductCode { get; set; }

		[XmlIgnore]
		public string UserCode { get; set; }

		[XmlIgnore]
		public string Description { get; set; }

		[XmlIgnore]
		public int TopOffset { get; set; }

		[XmlIgnore]
		public int BottomOffset { get; set; }

		[XmlIgnore]
		public long SupplySystemId { get; set; }

		[XmlIgnore]
		public long ExtractSystemId { get; set; }

		[XmlIgnore]
		public string QpdTempFileName { get; set; }

		[XmlIgnore]
		public bool DatabaseExistent { get; set; }

		[XmlIgnore]
		public string ExtractPartClassName { get; private set; }
		[XmlIgnore]
		public string SupplyPartClassName { get; private set; }


		[XmlIgnore]
		public MemoryStream QpdMemoryStream { get; set; }

		[XmlIgnore]
		public int WidthWithExtensions { get; set; }

		[XmlIgnore]
		public int WidthWithoutExtensions { get; set; }

		[XmlIgnore]
		public int Depth { get; set; }

		[XmlIgnore]
		public int Height { get; set; }

		[XmlIgnore]
		public MemoryStream ExtractModelStream { get; set; }

		[XmlIgnore]
		public MemoryStream SupplyModelStream { get; set; }

		public string StatisticsProductClass()
		{
			// Example: with two modules where only one has supply connections, the result is the
			// extract class name, a semicolon and the supply class name. With no such module it is
			// the extract name alone. HoodModules must be set first, since Any on a null list
			// throws.
			List<string> statisticsClasses = new List<string> {ExtractTypeClassName};

			if (HoodModules.Any(module => module.HasSupplyDevice)) statisticsClasses.Add(SupplyTypeClassName);

			return string.Join(";", statisticsClasses);
		}

		public string StatisticsCustomClass() => "kitchenHood";
	}
}

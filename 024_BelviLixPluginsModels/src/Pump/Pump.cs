/*
 * Models a pump product read from XML with its variants, each carrying a liquid volume,
 * dimensioning data and lists of rpm and range curves made of flow and pressure-drop points. The
 * selected variant is the first whose Selected text is exactly "1", and the id and product-code
 * helpers read through it. PumpPipeworkData separately holds a system's flows, pressure drops and
 * temperatures. Statistics report the Class value and an empty custom class.
 */
namespace BelviLix.Plugins.Models.Pump
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;
	using BelviLix.Plugins.Models.Piping;
	using BelviLix.Plugins.Statistics;
#pragma warning disable 1591
	[XmlRoot("pump")]
	public class Pump : DBCommon, ITempDatabaseDataSource, IStatistics
	{
		public Pump()
		{
			// The variant list starts empty so the selection and id helpers work on a new pump.
			Variants = new List<PumpVariant>();
		}

		[XmlArray("variants")]
		[XmlArrayItem(typeof(PumpVariant), ElementName = "variant")]
		public List<PumpVariant> Variants { get; set; }

		[XmlIgnore]
		public TempDatabaseDataSource DatabaseDataSource { get; set; }

		public TempDatabaseDataSource GetTempDatabaseDataSource()
		{
			return DatabaseDataSource;
		}

		public PumpVariant GetSelectedVariant()
		{
			// Find returns null when no variant matches, so the two helpers below need a selected
			// variant to exist.
			return Variants.Find(variant => variant.Selected == "1");
		}

		public string GetSelectedVariantId()
		{
			return GetSelectedVariant().ID;
		}
		
		public string GetSelectedVariantProductCodeAll()
		{
			return GetSelectedVariant().GetProductCodeAll();
		}

		public List<string> GetDatabaseVariantIdList()
		{
			// Returns every variant's id in list order, selected or not.
			return Variants.Select(variant => variant.ID).ToList();
		}

		public string StatisticsProductClass() => Class;
		public string StatisticsCustomClass() => string.Empty;
	}
	public class PumpPipeworkData
	{
		public string SystemUniqueId { get; set; }
		public double Flow { get; set; }
		public double CirculationFlow { get; set; }
		public double PressureDrop { get; set; }
		public double CirculationPressureDrop { get; set; }

		public double PressureDropMbar
		{
			// Write-only conversion that multiplies by 100, so 10 mbar stores 1000, the pascal
			// equivalent.
			set => PressureDrop = value * 100;
		}

		public double SupplyTemp { get; set; }
		public double CirculationSupplyTemp { get; set; }

		/// <summary>
		/// True only when both the circulation flow and the circulation pressure drop are non-zero.
		/// </summary>
		public bool HotWaterCirculationSystemType => CirculationFlow != 0 && CirculationPressureDrop != 0;

		/// <summary>
		/// Stays at the none subsystem type until a caller assigns another.
		/// </summary>
		public MagiDefines.EWA_SystemType PumpSystemType { get; set; } = MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE;
	}
	public class PumpVariant : ProductVariant
	{
		public PumpVariant()
		{
			PumpRpmCurves = new List<RpmCurve>();
		}

		/// <summary>
		/// Offset and SystemUniqueId are kept in memory only and never read from or written to XML.
		/// </summary>
		[XmlIgnore]
		public float Offset { get; set; }

		[XmlIgnore]
		public String SystemUniqueId { get; set; }

		[XmlElement("liquid_volume_l")]
		public double LiquidVolume { get; set; }

		[XmlElement("pump_dim_data")]
		public HeatingCoolingDimData PumpDiagram { get; set; }

		[XmlArray("rpm_curves")]
		[XmlArrayItem(ElementName = "rpm_curve")]
		public List<RpmCurve> PumpRpmCurves { get; set; }

		[XmlArray("range_curves")]
		[XmlArrayItem(ElementName = "range_curve")]
		public List<RangeCurve> PumpRangeCurves { get; set; }
	}
	
	public class RangeCurve
	{
		[XmlAttribute("side")]
		public double Side { get; set; }
		
		[XmlAttribute("flow_ls")]
		public double FlowLs { get; set; }
		
		[XmlAttribute("dp_kpa")]
		public double DpKpa { get; set; }
	}
	
	public class RpmCurve
	{
		public RpmCurve()
		{
			RpmCurvePoints = new List<RpmCurvePoint>();
		}

		[XmlElement("rpm")]
		public double Rpm { get; set; }

		[XmlArray("points")]
		[XmlArrayItem(ElementName = "point")]
		public List<RpmCurvePoint> RpmCurvePoints { get; set; }
	}

	public class RpmCurvePoint : IEquatable<RpmCurvePoint>
	{
		[XmlAttribute("flow_ls")]
		public double FlowLs { get; set; }
		
		[XmlAttribute("dp_kpa")]
		public double DpKpa { get; set; }
		
		public bool Equals(RpmCurvePoint other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// Compares both values exactly, with no tolerance.
			return FlowLs.Equals(other.FlowLs) && DpKpa.Equals(other.DpKpa);
		}

        public override int GetHashCode()
        {
            // XOR of both hashes keeps equal points on equal hashes; swapping flow and pressure
            // drop gives the same hash.
            return FlowLs.GetHashCode() ^ DpKpa.GetHashCode();
        }
    }
#pragma warning restore 1591
}

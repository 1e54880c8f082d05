/*
 * Models a shunt unit read from and written to XML, with primary and secondary circuits, control
 * and balancing valves, product info rows and a set of behavior flags. A new shunt gets a random
 * 30-character product id and four default behaviors, and on assignment user codes are generated
 * or cut to ten characters and model ids are upper-cased. Equality compares the model id, the
 * parsed key=value parameter set, the facility and the user code. Other methods derive a
 * temperature difference and a balancing valve KV, recognize particular manufacturer shunt kinds
 * and report whether the source database comes from a stream or a local file.
 */
namespace BelviLix.Plugins.Models.Shunt
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;
	using BelviLix.Plugins.Common;
	using BelviLix.Plugins.Statistics;
#pragma warning disable 1591
	[XmlRoot("shunt")]
	[XmlType("shunt")]
	public class Shunt : IEquatable<Shunt>, IDatabaseSource, IStatistics
	{
		[XmlIgnore]
		public const string Class = "hShuntStationType";

		[XmlIgnore]
		public const double QvTolPrs = 5.0;
		[XmlIgnore]
		public const double DpTolPrs = 5.0;
		
		[XmlIgnore]
		public const double GalbenixPr2MinDrivingPressure = 0.0;

		public Shunt()
		{
			ProductInfo = new List<ProductInfoItem>();
			// Behavior is not serialized, so a shunt loaded from XML also starts with exactly
			// these four flags.
			Behavior = new List<Behavior>
			{
				BelviLix.Plugins.Common.Behavior.ShuntValveConfTypeDisabledInPP,
				BelviLix.Plugins.Common.Behavior.ShuntValveKVValuesDisabledInPP,
				BelviLix.Plugins.Common.Behavior.ShuntSizingFlowDisabledInPP,
				BelviLix.Plugins.Common.Behavior.ShuntTempDiffDisabledinPP
			};
		}
		
		[XmlElement("p_id")]
		public string ProductId { get; set; } = NewId();

		[XmlIgnore]
		public List<Behavior> Behavior { get; set; }

		[XmlElement("plugin_ver")]
		public string PluginVersion { get; set; }

		[XmlElement("facility")]
		public string Facility { get; set; }

		[XmlElement("project_number")]
		public string ProjectNumber { get; set; }

		[XmlElement("p_code")]
		public string ProductCode { get; set; }

		[XmlElement("user_code")]
		public string UserCode
		{
			get => userCode;
			set
			{
				// Null or empty input becomes S plus the first nine hex digits of a new GUID, ten
				// characters in all; a 14-character code keeps only its first ten.
				if (string.IsNullOrEmpty(value))
				{
					userCode = "S" + Guid.NewGuid().ToString("N").Substring(0, 9);
				}
				else if (value.Length > 10)
				{
					userCode = value.Substring(0, 10);
				}
				else
				{
					userCode = value;
				}
			}
		}

		[XmlElement("desc_GBR")]
		public string DescriptionGBR { get; set; }

		[XmlElement("desc_SWE")]
		public string DescriptionSWE { get; set; }

		[XmlElement("web_link")]
		public string ProductURL { get; set; }

		[XmlElement("market_area")]
		public string MarketArea { get; set; }

		[XmlElement("geometry_key")]
		public string GeometryKey { get; set; }

		[XmlElement("qmodel_id")]
		public string GeometryModelID
		{
			get => qmodelId;
			// Stored upper-cased, so two shunts whose model ids differ only in case compare equal.
			set => qmodelId = value.ToUpper();
		}

		[XmlElement("qmodel_params")]
		public string QModelParams { get; set; }

		[XmlElement("calc_status")]
		public short CalcStatus { get; set; }

		[XmlElement("calc_tool_data")]
		public string CalcToolData { get; set; }

		[XmlElement("prim_circuit")]
		public PrimaryCircuit PrimCircuit { get; set; }

		[XmlElement("sec_circuit")]
		public SecondaryCircuit SecCircuit { get; set; }

		[XmlElement("c_valve")]
		public ControlValve CValve { get; set; }

		[XmlElement("prim_b_valve")]
		public BalancingValve BValve { get; set; }

		[XmlArray("product_info")]
		[XmlArrayItem(ElementName = "row")]
		public List<ProductInfoItem> ProductInfo { get; set; }

		[XmlIgnore]
		public string Handle { get; set; }

		[XmlElement("manufacturer")]
		public string Manufacturer { get; set; }

		[XmlIgnore]
		public short SizingMode { get; set; }

		[XmlIgnore]
		public string QpdTempFileName { get; set; }

		[XmlIgnore]
		public MemoryStream QpdMemoryStream { get; set; }

		[XmlIgnore]
		public MemoryStream SourceDatabaseStream { get; set; }

		[XmlIgnore]
		public byte[] QModel { get; set; }

		[XmlIgnore]
		public string GeometryModelBase64Encoded { get; set; }

		[XmlIgnore]
		private string qmodelId;

		[XmlIgnore]
		private string userCode;

		/// <summary>
		/// A format-N GUID has 32 hex digits, cut here to the first 30.
		/// </summary>
		public static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 30);

		/// <summary>
		/// A shunt counts as new until Handle holds a non-empty value.
		/// </summary>
		public bool IsNewShuntUnit() => string.IsNullOrEmpty(Handle);

		public string GetBehavior()
		{
			// Example: behaviors with underlying values 3 and 7 give "3 7".
			List<string> behaviorAsIntList = Behavior.Select(behavior => ((int)behavior).ToString()).ToList();
			return string.Join(" ", behaviorAsIntList);
		}

		public Dictionary<string, string> CreateQModelParamsDictionary()
		{
			// "A=1; B=2" gives A mapped to 1 and B to 2 after trimming. A trailing semicolon
			// leaves an empty last entry without '=' and throws FormatException, and a repeated
			// key makes Add throw.
			string[] pairs = QModelParams.Split(';');
			Dictionary<string, string> qModelParamsDic = new Dictionary<string, string>();

			foreach (string pair in pairs)
			{
				string[] keyValue = pair.Split('=');
				if (keyValue.Length != 2)
				{
					throw new FormatException("QModelParams key value pair " + pair + " is malformed.");
				}
				qModelParamsDic.Add(keyValue[0].Trim(), keyValue[1].Trim());
			}

			return qModelParamsDic;
		}

		public double DeltaT()
		{
			// An unparsable temperature is left at 0; e.g. supply 60 and return 40 give 20, the
			// absolute difference.
			double.TryParse(PrimCircuit.TempSupply, out double tempSupply);
			double.TryParse(SecCircuit.TempReturn, out double tempReturn);

			return System.Math.Abs(tempSupply - tempReturn);
		}

		public bool ProductDataComparison(Shunt other)
		{
			// Model ids are compared first; both parameter strings are then parsed, which throws
			// on malformed text instead of returning false.
			if (!GeometryModelID.Equals(other.GeometryModelID)) return false;

			Dictionary<string, string> thisQModelParams = CreateQModelParamsDictionary();
			Dictionary<string, string> otherQModelParams = other.CreateQModelParamsDictionary();

			// With equal counts, every key here must exist in the other with identical text, so
			// the two sets match regardless of pair order.
			if (thisQModelParams.Count != otherQModelParams.Count) return false;

			foreach (string key in thisQModelParams.Keys)
			{
				try
				{
					if (otherQModelParams.ContainsKey(key))
					{
						if (thisQModelParams.TryGetValue(key, out string thisValue) &&
						    otherQModelParams.TryGetValue(key, out string otherValue))
						{
							if (thisValue != otherValue) return false;
						}
						else return false;
					}
					else return false;
				}
				catch (KeyNotFoundException)
				{
					return false;
				}
			}

			return true;
		}

		public bool Equals(Shunt other)
		{
			if (other == null) return false;

			// Facility and user code must also match exactly, beyond the product data.
			if (ProductDataComparison(other) &&
			    this.Facility == other?.Facility &&
			    this.UserCode == other?.UserCode)
			{
				return true;
			}
			
			return false;
		}

		public void CalculateBValveKV(Shunt customerShunt)
		{
			// Works on the passed shunt rather than this one and does nothing unless its control
			// valve position is 0.
			if (customerShunt.CValve.Position != 0) return;

			// Example: driving pressure 30 kPa, valve drop 21 kPa and flow 0.5 l/s give KV = 36 ×
			// 0.5 / √9 = 6; a drop at or above the driving pressure makes the root zero or NaN.
			double differencialPressurekPa =
				customerShunt.PrimCircuit.DrivingPressure_kPa - customerShunt.CValve.PressureDropKpa;
			customerShunt.BValve.KV = 36 * customerShunt.PrimCircuit.Flow_ls / Math.Sqrt(differencialPressurekPa);
		}

		public bool IsControlAndBalancingValveShunt()
		{
			// Both enum values 0 and 3 count as control-and-balancing.
			return CValve.Type == (int)Valve.ValveType.ControlAndBalancing || CValve.Type == (int)Valve.ValveType.ControlAndBalancingXml;
		}

		public bool IsElmevikShuntWithPressureReq()
		{
			// Needs the customer-specific manufacturer name, primary flow function 2 and a
			// control-and-balancing valve.
			return Manufacturer == CustomerData.CustomerSpecificData.ManufacturerName
			       && PrimCircuit.FlowFunction == 2
			       && IsControlAndBalancingValveShunt();
		}

		public bool IsGalbenixShuntWithoutMainPump()
		{
			// Finds the first main_pump key, the colon after it and the next double quote, then
			// tests whether the first character inside that quote is 0; e.g. "main_pump": "0"
			// gives true.
			if (!CalcToolData.Contains("main_pump") || !IsPr2TypeShunt()) return false;

			int mainPumpIndex = CalcToolData.IndexOf("main_pump", StringComparison.InvariantCulture);
			int colonIndex = CalcToolData.IndexOf(":", mainPumpIndex + "main_pump".Length, StringComparison.InvariantCulture);
			int quoteIndex = CalcToolData.IndexOf("\"", colonIndex + 1, StringComparison.InvariantCulture);
			return CalcToolData.Substring(quoteIndex + 1, 1) == "0";
		}
		public DatabaseSource GetDatabaseSource()
		{
			// A non-null stream takes precedence; otherwise the local file is used.
			if (SourceDatabaseStream != null) return DatabaseSource.Stream;
			return DatabaseSource.LocalFile;
		}

		public string StatisticsProductClass() => Class;

		public string StatisticsCustomClass() => string.Empty;

		private bool IsPr2TypeShunt()
		{
			// The manufacturer is lower-cased before comparison, so its case does not matter,
			// while the three product code markers are matched case-sensitively anywhere in the
			// code.
			return Manufacturer.ToLower() == "galbenix" && (ProductCode.Contains("PRU-2") || ProductCode.Contains("PRL-2") || ProductCode.Contains("PRH-2"));
		}
    }
	/// <summary>
	/// XML root wrapper for a list of shunts.
	/// </summary>
	[XmlRoot("shunts")]
	public class Shunts : List<Shunt>
	{
	}
	public class Valve
	{
		/// <summary>Flow characteristic of a control valve: linear or equal percentage.</summary>
		public enum ValveCharType
		{
			LIN = 0,
			EQM = 1
		}

		public enum ValveType
		{
			ControlAndBalancing = 0,
			Adjustable = 1,
			PressureIndependent = 2,
			/// <summary>
			/// Counted together with ControlAndBalancing by IsControlAndBalancingValveShunt.
			/// </summary>
			ControlAndBalancingXml = 3,
			// The pressure-independent valve adjusts and controls; the drawing code names it so.
			Adjust_and_Control = PressureIndependent
		}

		[XmlElement("type")]
		public int Type { get; set; }

		[XmlElement("kv")]
		public double KV { get; set; }

		[XmlElement("kvs")]
		public double KVS { get; set; }

		public bool ShouldSerializeKV()
		{
			// KV is omitted from XML unless positive.
			return KV > 0;
		}

		public bool ShouldSerializeKVS()
		{
			// KVS is never written for a pressure-independent valve, nor when zero or negative.
			return Type != (int) ValveType.PressureIndependent && KVS > 0;
		}
	}
#pragma warning restore 1591
}

// Primary and secondary circuits, valves and product information rows of a shunt.
namespace BelviLix.Plugins.Models.Shunt
{
	using System.Xml.Serialization;

	public class PrimaryCircuit
	{
		[XmlElement("system_id1")] public string SystemId1 { get; set; }
		[XmlElement("system_id2")] public string SystemId2 { get; set; }
		[XmlElement("temp_supply")] public string TempSupply { get; set; }
		[XmlElement("temp_return")] public string TempReturn { get; set; }
		[XmlElement("flow_ls")] public double Flow_ls { get; set; }
		[XmlElement("flow_function")] public int FlowFunction { get; set; }
		[XmlElement("driving_pressure_pa")] public double DrivingPressure_Pa { get; set; }
		[XmlElement("pressure_req_pa")] public double PressureReq_Pa { get; set; }

		/// <summary>The driving pressure in kPa (DrivingPressure_Pa / 1000).</summary>
		[XmlIgnore] public double DrivingPressure_kPa => DrivingPressure_Pa / 1000.0;

		/// <summary>
		/// The primary flow that carries the secondary circuit's heat: the secondary flow scaled by the ratio of the
		/// secondary to the primary temperature difference. Equal differences (or unreadable temperatures) give the secondary flow.
		/// </summary>
		public void CalculateFlow(SecondaryCircuit secondary)
		{
			double.TryParse(TempSupply, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double primSupply);
			double.TryParse(TempReturn, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double primReturn);
			double.TryParse(secondary.TempSupply, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double secSupply);
			double.TryParse(secondary.TempReturn, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double secReturn);
			double primDelta = System.Math.Abs(primSupply - primReturn);
			double secDelta = System.Math.Abs(secSupply - secReturn);
			Flow_ls = primDelta > 0 && secDelta > 0 ? secondary.Flow_ls * secDelta / primDelta : secondary.Flow_ls;
		}
	}

	public class SecondaryCircuit
	{
		[XmlElement("system_id1")] public string SystemId1 { get; set; }
		[XmlElement("system_id2")] public string SystemId2 { get; set; }
		[XmlElement("temp_supply")] public string TempSupply { get; set; }
		[XmlElement("temp_return")] public string TempReturn { get; set; }
		[XmlElement("flow_ls")] public double Flow_ls { get; set; }
		[XmlElement("pressure_drop_pa")] public double PressureDrop_pa { get; set; }
	}

	/// <summary>What sets the shunt's temperature difference.</summary>
	public enum DeltaTMode
	{
		Valve
	}

	public class ControlValve : Valve
	{
		[XmlElement("position")] public short Position { get; set; }
		[XmlElement("pressure_drop_kpa")] public double PressureDropKpa { get; set; }
		[XmlElement("dp_min_pa")] public double DPMinPa { get; set; }
		[XmlElement("dp_max_pa")] public double DPMaxPa { get; set; }
		[XmlElement("kvs_min")] public double KVSMin { get; set; }
		[XmlElement("kvs_max")] public double KVSMax { get; set; }
	}

	public class BalancingValve : Valve
	{
		[XmlElement("kv_min_dp")] public double KvForMinDp { get; set; }
		[XmlElement("kv_max_dp")] public double KvForMaxDp { get; set; }
	}

	/// <summary>One row of a shunt's product information: a count (empty when not counted), the item and its value.</summary>
	public class ProductInfoItem
	{
		[XmlElement("count")] public string Count { get; set; } = string.Empty;
		[XmlElement("item")] public string Item { get; set; }
		[XmlElement("value")] public string Value { get; set; }
	}
}

/*
 * Pressure-drop reference point for a flow, mapped to XML and JSON. The pascal and kilopascal
 * values are kept in step: setting DpRef to 250 makes DpRefKpa 0.25, and setting DpRefKpa to 0.3
 * makes DpRef 300.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BelviLix.Plugins.Models
{
    public class DpCurve
    {
        private float dpRefPa;
        private float dpRefKpa;

        [XmlElement("flow_ref_ls")]
        [JsonProperty("flow_ref_ls")]
        public float FlowRef { get; set; }
        [XmlElement("dp_ref_pa")]
        [JsonProperty("dp_ref_pa")]
        public float DpRef
        {
            get { return dpRefPa; }
            set
            {
                dpRefPa = value;
                dpRefKpa = value / 1000;
            }
        }

        [XmlElement("dp_ref_kpa")]
        [JsonProperty("dp_ref_kpa")]
        public float DpRefKpa
        {
            get { return dpRefKpa; }
            set
            {
                dpRefKpa = value;
                dpRefPa = value * 1000;
            }
        }
    }
}

/*
 * One point of a flow versus pressure-drop curve, in l/s and Pa.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class QvDpPoint
    {
        [XmlElement("flow_ls")]
        public float Flow { get; set; }
        [XmlElement("dp_pa")]
        public float PressureDrop { get; set; }
    }
}

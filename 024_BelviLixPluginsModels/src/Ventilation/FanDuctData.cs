/*
 * Duct data for a fan, adding a pressure drop in pascals.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("fan_data")]
    public class FanDuctData : DuctData
    {
        [XmlElement("pressuredrop")]
        public double Pressuredrop_Pa { get; set; }
    }
}

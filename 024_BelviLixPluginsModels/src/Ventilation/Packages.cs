// Fan coils: air devices with heating and cooling coils (their variants are FanCoilVariant).
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("fan_coil")]
    public class FanCoil : AirDevice
    {
    }
}

// Air-device products made of several parts: fan coils, roof inlets and the device packages that combine a roof cowl with its inlets.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("fan_coil")]
    public class FanCoil : AirDevice
    {
    }

    [XmlRoot("roof_inlet")]
    public class RoofInlet : AirDevice
    {
    }

    [XmlRoot("air_device_package")]
    public class AirDevicePackage
    {
    }
}

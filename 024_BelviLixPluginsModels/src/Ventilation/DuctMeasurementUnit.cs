using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Same data as AirDevice, serialized under its own root element.
    /// </summary>
    [XmlRoot("duct_measurement_unit")]
    public class DuctMeasurementUnit : AirDevice
    {
        // This class will behave the same as Ventilation.AirDevice, except the products need to be tagged as duct_measurement_unit in the API.

    }
}

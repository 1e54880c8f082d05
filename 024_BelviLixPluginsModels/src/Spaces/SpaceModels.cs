// Spaces (rooms) of a design project, as selected in the drawing or read from the room design tool, with the products placed in them.
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models.Spaces
{
    [XmlRoot("space_project")]
    public class SpaceProject
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlArray("spaces")]
        [XmlArrayItem(ElementName = "space")]
        public Spaces SpaceList { get; set; } = new Spaces();

        /// <summary>Spaces by floor, when the platform has levels (Revit); null otherwise.</summary>
        [XmlArray("floors")]
        [XmlArrayItem(ElementName = "floor")]
        public List<Floor> Floors { get; set; }

        [XmlArray("products")]
        [XmlArrayItem(typeof(AirDevice), ElementName = "air_device")]
        [XmlArrayItem(typeof(ClimateBeam), ElementName = "climate_beam")]
        [XmlArrayItem(typeof(FlowDamper), ElementName = "flow_damper")]
        [XmlArrayItem(typeof(FireDamper), ElementName = "fire_damper")]
        public List<AirDevice> AirDevices { get; set; } = new List<AirDevice>();

        [XmlIgnore]
        public List<FailedProduct> FailedProducts { get; set; } = new List<FailedProduct>();
    }

    public class Spaces : List<Space>
    {
    }

    public class Floor
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlArray("spaces")]
        [XmlArrayItem(ElementName = "space")]
        public Spaces SpaceList { get; set; } = new Spaces();
    }

    public class Space
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>Room height in mm.</summary>
        [XmlElement("height")]
        public double Height { get; set; }

        /// <summary>The floor level the space is on, as the platform names it.</summary>
        [XmlElement("level")]
        public string Level { get; set; }

        [XmlArray("curves")]
        [XmlArrayItem(ElementName = "curve")]
        public List<SpaceCurve> Curves { get; set; } = new List<SpaceCurve>();

        [XmlArray("product_instances")]
        [XmlArrayItem(typeof(ProductInstance), ElementName = "instance")]
        [XmlArrayItem(typeof(AirDeviceInstance), ElementName = "airdev_instance")]
        [XmlArrayItem(typeof(ClimateBeamInstance), ElementName = "cbeam_instance")]
        public List<ProductInstance> ProductInstances { get; set; } = new List<ProductInstance>();
    }

    /// <summary>One edge of a space's outline.</summary>
    public class SpaceCurve
    {
        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("start_point")]
        public Point3D StartPoint { get; set; }

        [XmlElement("end_point")]
        public Point3D EndPoint { get; set; }
    }
}

namespace BelviLix.Plugins.Models
{
    /// <summary>A product that could not be placed or updated, with why.</summary>
    public class FailedProduct
    {
        public string ProductCode { get; set; }
        public string UserCode { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>Products handed in by a configurator for one multiple insert.</summary>
    public class ProductsList
    {
        public List<AirDevice> AirDevices { get; set; } = new List<AirDevice>();
    }
}

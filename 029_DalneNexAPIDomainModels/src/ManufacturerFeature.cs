/*
 * Named feature of one manufacturer, linked through ManufacturerId, with a free-text configuration
 * string.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerFeature : DalneNexEntity
    {
        public long ManufacturerId { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }

        public Manufacturer Manufacturer { get; set; }
    }
}

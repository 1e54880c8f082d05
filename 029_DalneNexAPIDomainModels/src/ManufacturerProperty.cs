/*
 * Property of a manufacturer itself, linked through ManufacturerId and Manufacturer.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerProperty : Property
    {
        public virtual long ManufacturerPropertyId { get; set; }
        public virtual long ManufacturerId { get; set; }
        public virtual Manufacturer Manufacturer { get; set; }
    }
}

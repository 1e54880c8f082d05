/*
 * Property stored per manufacturer that describes its products, linked through ManufacturerId.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerProductProperty : Property
    {
        public virtual long ManufacturerProductPropertyId { get; set; }
        public virtual long ManufacturerId { get; set; }
        public virtual Manufacturer Manufacturer { get; set; }
    }
}

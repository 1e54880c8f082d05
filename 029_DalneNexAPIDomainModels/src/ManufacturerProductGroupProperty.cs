/*
 * Property attached to one product group through GroupId and Group.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerProductGroupProperty : Property
    {
        public long PropertyId { get; set; }
        public long GroupId { get; set; }
        public ManufacturerProductGroup Group { get; set; }
    }
}

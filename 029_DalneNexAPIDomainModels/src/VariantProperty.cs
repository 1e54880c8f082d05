/*
 * Property owned by one variant, linked through VariantId and Variant.
 */
namespace DalneNex.API.Domain.Models
{
    public class VariantProperty : Property
    {
        public virtual long VariantPropertyId { get; set; }
        public virtual long VariantId { get; set; }
        public virtual Variant Variant { get; set; }
    }
}

/*
 * Alias name for one variant, stored together with a manufacturer id.
 */
namespace DalneNex.API.Domain.Models
{
    public class VariantAlias : DalneNexEntity
    {
        public string Alias { get; set; }
        public long ManufacturerId { get; set; }
        public long VariantId { get; set; }
        public virtual Variant Variant { get; set; }
    }
}

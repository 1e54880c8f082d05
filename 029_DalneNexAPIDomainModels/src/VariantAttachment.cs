/*
 * Attachment link that belongs to one variant through VariantId.
 */
namespace DalneNex.API.Domain.Models
{
    public class VariantAttachment : EntityAttachment
    {
        public long VariantId { get; set; }
        public Variant Variant { get; set; }
    }
}

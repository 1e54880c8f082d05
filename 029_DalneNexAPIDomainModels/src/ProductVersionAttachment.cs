/*
 * Attachment link that belongs to one product version through ProductVersionId.
 */
namespace DalneNex.API.Domain.Models
{
    public class ProductVersionAttachment : EntityAttachment
    {
        public long ProductVersionId { get; set; }
        public ProductVersion ProductVersion { get; set; }
    }
}

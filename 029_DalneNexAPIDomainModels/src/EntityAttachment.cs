/*
 * Base for attachment links, adding the linked attachment plus a locale and a description for each
 * link.
 */
namespace DalneNex.API.Domain.Models
{
    public abstract class EntityAttachment : DalneNexEntity
    {
        public virtual long AttachmentId { get; set; }
        public virtual Attachment Attachment { get; set; }
        public virtual string Locale { get; set; }
        public virtual string Description { get; set; }
    }
}

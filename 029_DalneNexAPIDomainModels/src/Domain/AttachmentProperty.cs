/*
 * Property owned by one attachment, linked through AttachmentId and the Attachment reference.
 */
namespace DalneNex.API.Domain.Models.Domain
{
    public class AttachmentProperty : Property
    {
        public virtual long AttachmentPropertyId { get; set; }
        public virtual long AttachmentId { get; set; }
        public virtual Attachment Attachment { get; set; }
    }
}

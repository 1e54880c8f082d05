/*
 * Lookup keys for an attachment: its type name, content hash and size.
 */
namespace DalneNex.API.Domain.Models
{
    public class GetAttachmentRequest
    {
        public string AttachmentType { get; set; }
        public byte[] Hash { get; set; }
        public long Size { get; set; }
    }
}

/*
 * Lookup record that names an attachment type and gives a free-text description.
 */
namespace DalneNex.API.Domain.Models
{
    public class AttachmentType : DalneNexEntity
    {
        public string AttachmentTypeName { get; set; }
        public string Description { get; set; }
    }
}

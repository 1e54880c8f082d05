/*
 * Stored file attachment, identified by its hash and size, with its location, type name, owning
 * manufacturers and typed properties. Both collections start as empty sets, so they can be filled
 * without a null check.
 */
using System.Collections.Generic;
using DalneNex.API.Domain.Models.Domain;

namespace DalneNex.API.Domain.Models
{
    public class Attachment : DalneNexEntity
    {
        public long AttachmentId { get; set; }
        public string AttachmentType { get; set; }

        public virtual ICollection<AttachmentProperty> Properties { get; set; } =
            new HashSet<AttachmentProperty>();


        public byte[] Hash { get; set; }
        public long Size { get; set; }
        public string Uri { get; set; }
        public virtual ICollection<Manufacturer> Manufacturers { get; set; } = new HashSet<Manufacturer>();
    }
}

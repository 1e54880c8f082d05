/*
 * One version of a product, tied to a revision and a version state id, with its own properties,
 * attachments and variants. It carries a version string and an external GUID. The three
 * collections start as empty sets, so a new instance can be filled directly without null checks.
 */
using System;
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class ProductVersion : DalneNexEntity
    {
        public long ProductVersionId { get; set; }
        public Guid ExternalReference { get; set; }
        public long RevisionId { get; set; }
        public long VersionStateId { get; set; }
        public long ProductId { get; set; }
        public string Version { get; set; }

        public virtual Product Product { get; set; }
        public virtual Revision Revision { get; set; }

        public virtual ICollection<ProductProperty> Properties { get; set; } =
            new HashSet<ProductProperty>();

        public virtual ICollection<ProductVersionAttachment> Attachments { get; set; } =
            new HashSet<ProductVersionAttachment>();

        public virtual ICollection<Variant> Variants { get; set; } = new HashSet<Variant>();
    }
}

/*
 * Product variant identified by a numeric id and an external GUID. It is reachable from one
 * mapping and shared across product versions. It owns attachments, aliases and properties, and
 * every collection starts as an empty set.
 */
using System;
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class Variant : DalneNexEntity
    {
        public long VariantId { get; set; }
        public Guid ExternalReference { get; set; }

        public virtual VariantMappingVariant Mapping { get; set; }

        public virtual ICollection<ProductVersion> ProductVersions { get; set; } = new HashSet<ProductVersion>();

        public virtual ICollection<VariantAttachment> Attachments { get; set; } = new HashSet<VariantAttachment>();


        public virtual ICollection<VariantAlias> Aliases { get; set; } = new HashSet<VariantAlias>();

        public virtual ICollection<VariantProperty> Properties { get; set; } = new HashSet<VariantProperty>();
    }
}

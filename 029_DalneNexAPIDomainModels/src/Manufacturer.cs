/*
 * Manufacturer record keyed by a numeric id and an external GUID. It owns features, its own
 * properties, product properties, products, product groups, revision tags and attachments. Every
 * collection starts as an empty set, so a new instance can be filled directly. It meets
 * IHasProperties through Properties, which holds ManufacturerProperty items.
 */
using System;
using System.Collections.Generic;
using DalneNex.API.Domain.Models.Interfaces;

namespace DalneNex.API.Domain.Models
{
    public class Manufacturer : DalneNexEntity, IHasProperties<ManufacturerProperty>
    {
        public long ManufacturerId { get; set; }
        public string Description { get; set; }
        public Guid ExternalReference { get; set; }

        public virtual ICollection<ManufacturerFeature> Features { get; set; }
            = new HashSet<ManufacturerFeature>();


        /// <summary>
        /// These properties describe the manufacturer's products and are kept apart from its own
        /// Properties below.
        /// </summary>
        public virtual ICollection<ManufacturerProductProperty> ProductProperties { get; set; }
            = new HashSet<ManufacturerProductProperty>();


        public virtual ICollection<ManufacturerProperty> Properties { get; set; }
            = new HashSet<ManufacturerProperty>();

        public virtual ICollection<Product> Products { get; set; } = new HashSet<Product>();


        public virtual ICollection<ManufacturerProductGroup> ProductGroups { get; set; }
            = new HashSet<ManufacturerProductGroup>();

        public virtual ICollection<RevisionTag> Tags { get; set; } = new HashSet<RevisionTag>();

        public virtual ICollection<Attachment> Attachments { get; set; } = new HashSet<Attachment>();
    }
}

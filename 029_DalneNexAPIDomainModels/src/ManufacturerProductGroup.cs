/*
 * Product group that belongs to one manufacturer. Groups form a tree through ParentId and Parent,
 * with Children as the reverse side. A null ParentId marks a top-level group. A group links to
 * many products and carries its own properties, and all three collections start as empty sets.
 */
using System.Collections.Generic;
using DalneNex.API.Domain.Models.Interfaces;

namespace DalneNex.API.Domain.Models
{
    public class ManufacturerProductGroup : DalneNexEntity, IHasProperties<ManufacturerProductGroupProperty>
    {
        public long GroupId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Attributes { get; set; }
        public long ManufacturerId { get; set; }
        public long? ParentId { get; set; }


        public virtual Manufacturer Manufacturer { get; set; }
        public virtual ManufacturerProductGroup Parent { get; set; }
        public virtual ICollection<ManufacturerProductGroup> Children { get; set; } = new HashSet<ManufacturerProductGroup>();
        public virtual ICollection<Product> Products { get; set; } = new HashSet<Product>();
        public virtual ICollection<ManufacturerProductGroupProperty> Properties { get; set; } = new HashSet<ManufacturerProductGroupProperty>();
    }
}

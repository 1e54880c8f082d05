/*
 * Product of one manufacturer, with versions, group memberships and class links.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalneNex.API.Domain.Models
{
    public class Product : DalneNexEntity
    {
        public long ProductId { get; set; }
        public long ManufacturerId { get; set; }
        public virtual Manufacturer Manufacturer { get; set; }
        public Guid ExternalReference { get; set; }

        /// <summary>
        /// This is rebuilt on each read from ClassProducts, keeping only links whose Status is 1
        /// and returning their classes in a new list, so adding to it stores nothing. For example,
        /// links with statuses 1, 0 and 1 yield two classes.
        /// </summary>
        public virtual ICollection<ProductClass> Classes => ClassProducts.Where(cp=>cp.Status == 1).Select(cp=> cp.ProductClass)
            .ToList();

        public virtual ICollection<ProductVersion> Versions { get; set; } = new HashSet<ProductVersion>();

        public virtual ICollection<ClassProduct> ClassProducts { get; set; } = new HashSet<ClassProduct>();


        public virtual ICollection<ManufacturerProductGroup> ProductGroups { get; set; } = new HashSet<ManufacturerProductGroup>();
    }
}

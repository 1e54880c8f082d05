/*
 * Mapping record that holds a product GUID, a variant GUID, a QpdId and hash_QpdId bytes. It links
 * to variants through VariantMappingVariant rows, which start as an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalneNex.API.Domain.Models
{
    public class VariantMapping
    {
        public VariantMapping()
        {
            VariantsMappingVariants = new HashSet<VariantMappingVariant>();
        }

        public virtual Guid ProductReference { get; set; }
        public virtual byte[] hash_QpdId { get; set; }
        public virtual Guid VariantRef { get; set; }
        public virtual string QpdId { get; set; }

        /// <summary>
        /// This is projected from the link rows into a new list on each read, so adding to it
        /// stores nothing.
        /// </summary>
        public virtual ICollection<Variant> Variants => VariantsMappingVariants.Select(vmv => vmv.Variant).ToList();
        public virtual ICollection<VariantMappingVariant> VariantsMappingVariants { get; set; }
    }
}

/*
 * Link row that joins a variant mapping to a variant. It is keyed by the variant GUID and the
 * numeric variant id, and it carries a QpdPropertyHash string.
 */
using System;

namespace DalneNex.API.Domain.Models
{
    public class VariantMappingVariant
    {
        public virtual Guid VariantRef { get; set; }
        public virtual long VariantId { get; set; }
        public virtual string QpdPropertyHash { get; set; }

        public virtual Variant Variant { get; set; }
        public virtual VariantMapping VariantMapping { get; set; }
    }
}

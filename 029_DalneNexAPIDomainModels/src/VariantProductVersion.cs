using System;

namespace DalneNex.API.Domain.Models
{
    /// <summary>
    /// Flat pairing of a product version id and a variant id with an external GUID.
    /// </summary>
    public class VariantProductVersion
    {
        public long ProductVersionId { get; set; }
        public long VariantId { get; set; }
        public Guid ExternalReference { get; set; }
    }
}

/*
 * Property attached to product versions. The constructor starts Versions as an empty set, so it
 * can be filled directly.
 */
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class ProductProperty : Property
    {
        public ProductProperty()
        {
            Versions = new HashSet<ProductVersion>();
        }

        public virtual long ProductPropertyId { get; set; }
        public ICollection<ProductVersion> Versions { get; set; }
    }
}

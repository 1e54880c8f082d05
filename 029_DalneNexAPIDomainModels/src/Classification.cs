/*
 * Named classification that groups product classes. The constructor fills ProductClasses with an
 * empty set, so callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class Classification : DalneNexEntity
    {
        public Classification()
        {
            ProductClasses = new HashSet<ProductClass>();
        }

        public long ClassificationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public virtual ICollection<ProductClass> ProductClasses { get; set; }
    }
}

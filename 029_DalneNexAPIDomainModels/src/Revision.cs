/*
 * Revision that groups product versions and revision tags. The constructor starts both collections
 * empty, so items can be added without a null check.
 */
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class Revision
    {
        public Revision()
        {
            ProductVersions = new HashSet<ProductVersion>();
            RevisionTags = new HashSet<RevisionTag>();
        }

        public long RevisionId { get; set; }


        public virtual ICollection<ProductVersion> ProductVersions { get; set; }

        public virtual ICollection<RevisionTag> RevisionTags { get; set; }
    }
}

/*
 * Named tag with a comment on one revision, shared by many manufacturers. The constructor starts
 * Manufacturers as an empty set so items can be added directly.
 */
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class RevisionTag
    {
        public RevisionTag()
        {
            Manufacturers = new HashSet<Manufacturer>();
        }

        public long RevisionId { get; set; }
        public long RevisionTagId { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }

        public virtual Revision Revision { get; set; }

        public virtual ICollection<Manufacturer> Manufacturers { get; set; }
    }
}

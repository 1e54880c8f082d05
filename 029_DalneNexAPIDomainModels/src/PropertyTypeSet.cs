/*
 * Named set of property types with an external GUID. The types are joined to the set through
 * PropertyTypeSetType rows, and the constructor starts those rows empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalneNex.API.Domain.Models
{
    public class PropertyTypeSet : DalneNexEntity
    {
        public PropertyTypeSet()
        {
            PropertyTypeSetTypes = new HashSet<PropertyTypeSetType>();
        }

        public long PropertyTypeSetId { get; set; }
        public Guid ExternalReference { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// This is projected from the join rows into a new list on each read, so changes to it are
        /// not kept.
        /// </summary>
        public ICollection<PropertyType> PropertyTypes => PropertyTypeSetTypes.Select(pt => pt.PropertyType).ToList();
        public virtual ICollection<PropertyTypeSetType> PropertyTypeSetTypes { get; set; }
    }
}

/*
 * Property type definition with a description, an attributes string, a visibility flag and an
 * optional external GUID, where null means none.
 */
using System;

namespace DalneNex.API.Domain.Models
{
    public class PropertyType : DalneNexEntity
    {
        public long PropertyTypeId { get; set; }

        public string Description { get; set; }
        public string Attributes { get; set; }
        public bool Visible { get; set; }
        public Guid? ExternalReference { get; set; }
    }
}

/*
 * Join row that links one property type to one set by both ids, with a navigation reference to
 * each side.
 */
namespace DalneNex.API.Domain.Models
{
    public class PropertyTypeSetType : DalneNexEntity
    {
        public virtual long PropertyTypeSetId { get; set; }
        public virtual long PropertyTypeId { get; set; }

        public virtual PropertyTypeSet PropertyTypeSet { get; set; }
        public virtual PropertyType PropertyType { get; set; }
    }
}

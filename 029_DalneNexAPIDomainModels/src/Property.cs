/*
 * Base for localized property values: a string value and a locale tied to one property type.
 */
namespace DalneNex.API.Domain.Models
{
    public abstract class Property : DalneNexEntity
    {
        public virtual long PropertyTypeId { get; set; }
        public virtual PropertyType PropertyType { get; set; }
        public virtual string Value { get; set; }
        public virtual string Locale { get; set; }
    }
}

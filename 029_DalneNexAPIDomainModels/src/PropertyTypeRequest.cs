/*
 * Request that pairs a property type with a numeric attribute id.
 */
namespace DalneNex.API.Domain.Models
{
    public class PropertyTypeRequest
    {
        public int AttributeId { get; set; }
        public PropertyType PropertyType { get; set; }
    }
}

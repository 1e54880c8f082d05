/*
 * Response type for property type operations; it has no members.
 */
namespace DalneNex.API.Domain.Models
{
    public class PropertyTypeResponse
    {
    }
}

/*
 * Property type codes, where Download has the numeric value one.
 */
namespace DalneNex.API.Domain.Enumerations
{
    public enum PropertyTypes : int
    {
        Download = 1
    }
}

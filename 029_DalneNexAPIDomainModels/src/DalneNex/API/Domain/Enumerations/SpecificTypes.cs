/*
 * Placement kinds, with level based as one and face based as two.
 */
namespace DalneNex.API.Domain.Enumerations
{
    public enum SpecificTypes
    {
        LevelBased = 1,
        FaceBased = 2
    }
}

/*
 * Picks a side for a return route; NoReturn is 0 and therefore the default.
 */
namespace BelviLix.AutoDesign.Models.Enums
{
    public enum ReturnRouteSide
    {
        NoReturn,
        OnLeft,
        OnRight
    }
}

/*
 * Returns a room derived from the given room by an offset distance.
 */
using SyveRia.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoomShrinker
    {
        public AutoRouterRoom GetOffsetedRoom(AutoRouterRoom room, double offset);
    }
}

/*
 * A room with geometry and labels, its RoomType, and a RouteType constraint that, as a flags enum,
 * can combine several route kinds.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IRoom : ISpaceObjectBase, ILabeledObjectBase
    {
        RoomType Type { get; }
        RouteType RouteTypeConstrain { get; }
    }
}

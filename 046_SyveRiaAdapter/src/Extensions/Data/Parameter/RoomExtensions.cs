/*
 * Maps a room parameter into the legacy auto-router room shape, reading the z level, outline,
 * height and a zero-height label point from the room's geometry, and choosing a cost for it.
 */
namespace SyveRia.Adapter.Extensions.Data.Parameter;

using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using SyveRia.Adapter.Extensions.MathNetNumerics;
using SyveRia.Adapter.Extensions.MAD;
using SyveRia.Models;

public static class RoomExtensions
{
    public static AutoRouterRoom ToLegacy(this IRoom room)
    {
        // Holes always starts empty. Cost is the room's own Weight when the room implements
        // IWeighable; otherwise it is the cost derived from its room type.
        return new AutoRouterRoom
        {
            Id = room.Id,
            Name = room.Description,
            Z = room.Geometry.GetZ(),
            AreaPoints = room.Geometry.GetAreaPoints(),
            Height = room.Geometry.GetHeight(),
            Holes = new(),
            TextPoint3D = room.Geometry.GetCenterPoint(zeroHeight: true),
            Type = room.Type.ToString("G"),
            Cost = room is IWeighable weighable ? weighable.Weight : room.Type.ToCost(),
            RouteTypeConstrain = room.RouteTypeConstrain.ToLegacy()
        };
    }
}

using ClipperLib;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class RoomShrinker : IRoomShrinker
    {
        public SyveRia.Models.AutoRouterRoom GetOffsetedRoom(SyveRia.Models.AutoRouterRoom room, double offset)
        {
            // The negative offset shrinks the outline inward; coordinates are cut to whole numbers
            // first, and only the first result polygon is kept.
            var offsetedBox = Clipper.OffsetPolygons(new List<List<IntPoint>>() { room.AreaPoints.Select(pt => new IntPoint((int)pt.X, (int)pt.Y)).ToList() }, -offset).FirstOrDefault()?.ToList();
            var offsetedRoom = room.DeepClone();
            // If the offset removes the whole polygon, the list is null here and the room gets no points.
            offsetedRoom.AreaPoints = offsetedBox?.Select(pt => new Point2<double>(pt.X, pt.Y)).ToArray() ?? new Point2<double>[0];
            return offsetedRoom;
        }
    }
}

/*
 * Groups room outline polygons by room type string for drawing. Any room constrained to the main
 * route goes into a shared "Routing-Main" list instead of its type list.
 */
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.ML.Core.Services;

internal class RoomGeometryMappingService
{
    public Dictionary<string, List<List<Vector2>>> GetMappedRoomsPolygonsFromParam(MADParameter parameter)
    {
        var mappedRoomsList = new Dictionary<string, List<List<Vector2>>>();

        parameter.Space.Rooms.ForEach(room =>
        {
            if (!mappedRoomsList.ContainsKey(room.TypeStr))
            {
                mappedRoomsList.Add(room.TypeStr, new List<List<Vector2>>());
            }

            // "Routing-Main" is added while the first room is processed, so it exists whenever
            // there is at least one room. A type list may stay empty when all rooms of that type
            // are main-route rooms.
            if (!mappedRoomsList.ContainsKey("Routing-Main"))
            {
                mappedRoomsList.Add("Routing-Main", new List<List<Vector2>>());
            }

            if (room.RouteTypeConstrain == RouteType.Main)
            {
                mappedRoomsList["Routing-Main"].Add(room.Geometry.ExtrusionData.Outline.Vertices.ToList());
                return;
            }

            mappedRoomsList[room.TypeStr].Add(room.Geometry.ExtrusionData.Outline.Vertices.ToList());
        });

        return mappedRoomsList;
    }

}

/*
 * Writes the room outline as text with one tab-separated "X\tY" line per vertex. Values use N0
 * formatting, which rounds to whole numbers and adds current-culture group separators. Each
 * obstacle's vertices follow in reverse order with no blank line between shapes. A null obstacle
 * list yields only the room.
 */
using MathNet.Spatial.Euclidean;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class RoomShapeForRecognitionCreatorService : IRoomShapeForRecognitionCreatorService
    {
        public string GetRoomShapeModel(SyveRia.Models.AutoRouterRoom room, List<SyveRia.Models.Obstacle> obstacles)
        {
            string model = String.Join(Environment.NewLine, room.Area.Vertices.Select(v => $"{v.X:N0}\t{v.Y:N0}"));
            obstacles?.ForEach(o =>
            {
                model += Environment.NewLine;
                model += String.Join(Environment.NewLine, o.Polygon2D.Vertices.Reverse().Select(v => $"{v.X:N0}\t{v.Y:N0}"));
            });
            return model;
        }
    }
}

using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoomShapeForRecognitionCreatorService
    {
        /// <summary>
        /// Hole die generischen 2D-Raum daten , die nachher von der PatternAISolver verwendet werden können
        /// </summary>
        /// <param name="room">Der Raum für den generische Daten geliefert werden sollen</param>
        /// <param name="obstacles">Die Hindernisse im Raum</param>
        public string GetRoomShapeModel(AutoRouterRoom room, List<Obstacle> obstacles);
    }
}

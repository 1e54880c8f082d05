/*
 * Gathers the data for one project level: rooms, level name, elevation, preview file name, project
 * path and description, walls, obstacles, error file name and project Guid. Walls and obstacles
 * use their geometric types here, not the serializable ones.
 */
using SyveRia.Models;
using System;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class RoomToSqlParameters
    {
        #region Public Properties

        public List<AutoRouterRoom> Rooms { get; set; }

        public string LevelName { get; set; }

        public double LevelElevation { get; set; }

        public string LevelPreviewImageFileName { get; set; }

        public string ProjectDescription { get; set; }

        public string ProjectPath { get; set; }

        public List<ExternalWall> ExternalWalls { get; set; }

        public List<Obstacle> Obstacles { get; set; }

        public string ErrorFileName { get; set; }

        public Guid ProjectGuid { get; set; }

        #endregion
    }
}

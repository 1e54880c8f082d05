/*
 * Converts obstacles to and from a form whose outline is a list of plain double points. A round
 * trip carries only the listed fields: type, heights, difficulty, id, description and vertices.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnderfloorHeating.Common.Models
{
    public class SerializableObstacle
    {
        #region Public Properties

        public List<Point2<double>> PolygonPoints { get; set; }
        public SyveRia.Enums.ObstacleType Type { get; set; }
        public double HiZ { get; set; }
        public double LoZ { get; set; }
        public double DifficultyLevel { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the polygon vertices in their original order.
        /// </summary>
        public static SerializableObstacle FromObstacle(Obstacle obstacle)
        {
            return new SerializableObstacle()
            {
                PolygonPoints = obstacle.Polygon2D.Vertices.Select(pt => new Point2<double>(pt.X, pt.Y)).ToList(),
                Type = obstacle.Type,
                HiZ = obstacle.HiZ,
                LoZ = obstacle.LoZ,
                DifficultyLevel = obstacle.DifficultyLevel,
                Id = obstacle.Id,
                Description = obstacle.Description
            };
        }

        public Obstacle GetObstacle()
        {
            // Rebuilds the polygon and passes every stored attribute by name. A null PolygonPoints
            // makes Select throw.
            return Obstacle.FromPolygon(new MathNet.Spatial.Euclidean.Polygon2D(PolygonPoints.Select(pt => new MathNet.Spatial.Euclidean.Point2D(pt.X, pt.Y))), Type: this.Type, HiZ: this.HiZ, LoZ: this.LoZ, DifficultyLevel: this.DifficultyLevel, Id: this.Id, Description: this.Description);
        }

        #endregion
    }
}

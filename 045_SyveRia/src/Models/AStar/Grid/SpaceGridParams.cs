using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace SyveRia.Models.AStar.Grid
{
    /// <inheritdoc />
    public class SpaceGridParams
    {
        /// <inheritdoc cref="SpaceGridParams"/>
        public SpaceGridParams(AutoRouterSpace space, McRoutingOptions options,
            List<Obstacle> obstacles)
        {
            // Width, Height, Depth, ReferencePosition and GridCellSize are not set here and keep
            // their defaults until assigned.
            Space = space;
            Options = options;
            Obstacles = obstacles;
        }

        /// <summary>
        /// The width of the space (in terms of GridIndex).
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// The height of the space (in terms of GridIndex).
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// The depth of the space (in terms of GridIndex).
        /// </summary>
        public int Depth { get; set; }
        /// <summary>
        /// The space to search in.
        /// </summary>
        public AutoRouterSpace Space { get; set; }
        /// <summary>
        /// Options.
        /// </summary>
        public McRoutingOptions Options { get; set; }
        /// <summary>
        /// The grid index of the reference pin
        /// </summary>
        public GridIndex ReferencePosition { get; set; }
        /// <summary>
        /// The absolute point of the reference pin
        /// </summary>
        public Point3<double> ReferenceAbsolutePoint { get; set; }
        /// <summary>
        /// The size of 1 grid cell in mm.
        /// </summary>
        public double GridCellSize { get; set; }
        /// <summary>
        /// The obstacles.
        /// </summary>
        public List<Obstacle> Obstacles { get; set; }
    }
}

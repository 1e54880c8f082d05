/*
 * Describes one circuit's routing input: its area, obstacles, start and entry points, pipe spacing
 * and the external walls. ToSerializableParameters and FromSerializableParameters convert to and
 * from SerializableUfhRoutingParameters. Polygons become vertex lists, and wall lines become start
 * and end points. The round trip loses data: obstacles come back as Wall obstacles with fixed
 * values, and null collections come back as empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.Common.Models;
using Point2 = SyveRia.Models.Geometry.Point2<double>;

namespace UnderfloorHeating.BL.Models
{
    public class UfhRoutingParameters
    {
        public RoutingPattern RoutingMethod { get; set; }

        /// <summary>
        /// Area of circuit, to be placed in room
        /// </summary>
        public Polygon2D CircuitArea { get; set; }

        public List<Obstacle> Obstacles { get; set; }

        public Point2D StartPoint { get; set; }

        public Point2D RoomEnterPoint { get; set; }

        public double PipeDistance { get; set; }

        public double DistanceFromWall { get; set; }

        public bool UseDenserPiping { get; set; }

        public double DenserPipingAreaDepth { get; set; }

        /// <summary>
        /// After FromSerializableParameters this is never null, so a rebuilt object passes the
        /// ExternalWalls requirement of ToSerializableParameters.
        /// </summary>
        public List<ExternalWall> ExternalWalls { get; set; }

        public List<RoutingParameters> RoutingParameters { get; set; }

        /// <summary>
        /// Each obstacle is copied as its polygon's point list; a round trip rebuilds them as Wall
        /// obstacles. CircuitArea and ExternalWalls must be non-null here, or this throws.
        /// </summary>
        public SerializableUfhRoutingParameters ToSerializableParameters()
        {
            // RoutingParameters is handed over as the same list reference, so later changes to it
            // show on both objects. A null Obstacles stays null.
            return new SerializableUfhRoutingParameters()
            {
                RoutingMethod = RoutingMethod,
                CircuitArea = CircuitArea.Vertices.ToList(),
                Obstacles = Obstacles?.Select(o => o.Polygon2D.Vertices.ToList()).ToList(),
                StartPoint = StartPoint,
                RoomEnterPoint = RoomEnterPoint,
                PipeDistance = PipeDistance,
                DistanceFromWall = DistanceFromWall,
                UseDenserPiping = UseDenserPiping,
                DenserPipingAreaDepth = DenserPipingAreaDepth,
                ExternalWalls = ExternalWalls
                    .Select(w => new SerializableExternalWall()
                    {
                        Description = w.Description,
                        InnerLineStartPoint = new Point2(w.InnerLine.StartPoint.X, w.InnerLine.StartPoint.Y),
                        InnerLineEndPoint = new Point2(w.InnerLine.EndPoint.X, w.InnerLine.EndPoint.Y),
                        Id = w.Id
                    }).ToList(),
                RoutingParameters = RoutingParameters
            };
        }

        /// <summary>
        /// A null parameters argument throws. Null ExternalWalls or Obstacles become empty lists.
        /// Each kept obstacle gets ObstacleType.Wall and the fixed arguments 500, -500, 100,
        /// whatever it was before. Example: obstacle lists with 4, 2 and 5 points yield two
        /// obstacles.
        /// </summary>
        public static UfhRoutingParameters FromSerializableParameters(SerializableUfhRoutingParameters parameters)
        {
            return new UfhRoutingParameters()
            {
                RoutingMethod = parameters.RoutingMethod,
                CircuitArea = new Polygon2D(parameters.CircuitArea),
                StartPoint = parameters.StartPoint,
                RoomEnterPoint = parameters.RoomEnterPoint,
                PipeDistance = parameters.PipeDistance,
                DistanceFromWall = parameters.DistanceFromWall,
                DenserPipingAreaDepth = parameters.DenserPipingAreaDepth,
                UseDenserPiping = parameters.UseDenserPiping,
                ExternalWalls = parameters.ExternalWalls?.Select(w => new ExternalWall()
                {
                    Description = w.Description,
                    Id = w.Id,
                    InnerLine = new Line2D(new Point2D(w.InnerLineStartPoint.X, w.InnerLineStartPoint.Y),
                        new Point2D(w.InnerLineEndPoint.X, w.InnerLineEndPoint.Y))
                }).ToList() ?? new List<ExternalWall>(),
                RoutingParameters = parameters.RoutingParameters,
                Obstacles = parameters.Obstacles?.Where(o => o.Count >= 3)
                    .Select(o => Obstacle.FromPolygon(new Polygon2D(o), ObstacleType.Wall, 500, -500, 100)).ToList() ??
                    new List<Obstacle>()
            };
        }
    }
}

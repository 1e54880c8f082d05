/*
 * Routing target made of a main location point, an optional direction and optional secondary
 * points. It hands these to the search as a point set, and Flatten derives a reduced copy.
 */
using SyveRia.Models.Geometry;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Interfaces;

namespace SyveRia.Models
{
    public class GenericRoutingTarget : IRoutingTarget
    {
        /// <summary>
        /// Filled only by the four-argument constructor; AddRange throws if secondaryPoints is
        /// null.
        /// </summary>
        private readonly List<ProxyPoint> _secondaryPoints = new List<ProxyPoint>();
        public GenericRoutingTarget(RoutingTargetType type, ProxyPoint locationPoint, Vector3D? direction = null)
        {
            Type = type;
            LocationPoint = locationPoint;
            Direction = direction;
        }

        public GenericRoutingTarget(RoutingTargetType type, ProxyPoint locationPoint, Vector3D? direction, IEnumerable<ProxyPoint> secondaryPoints) :
            this(type, locationPoint, direction)
        {
            _secondaryPoints.AddRange(secondaryPoints);
        }

        public RoutingTargetType Type { get; }

        public ProxyPoint LocationPoint { get; }
        public Vector3D? Direction { get; }
        public bool IsReachable { get; set; } = true;

        /// <summary>
        /// Builds a new PointSet on every call from the location and the secondary points;
        /// gridCellSize and roomFinder are not used.
        /// </summary>
        public PointSet GetNearFieldPointSet(double gridCellSize, IRoomFinder roomFinder = null)
        {
            var ps = new PointSet(LocationPoint);
            _secondaryPoints.ForEach(sp => ps.SecondaryPoints.Add(sp));
            return ps;
        }

        public IRoutingTarget Flatten()
        {
            // The copy keeps only type, direction and a point built from LocationPoint.Int2;
            // secondary points are dropped and IsReachable is back to its default true.
            return new GenericRoutingTarget(Type, new ProxyPoint(LocationPoint.Int2), Direction);

        }
    }
}

using System;
using System.Collections.Generic;
using MV = BelviLix.AutoDesign.Models.Data.Numerics;
using MP = BelviLix.AutoDesign.Models.Data.Parameter;
using MR = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MI = BelviLix.AutoDesign.Models.Interfaces;
using ME = BelviLix.AutoDesign.Models.Enums;
using MVE = BelviLix.AutoDesign.Models.Extensions;
using MED = BelviLix.AutoDesign.Models.Extensions.DoubleExtensions;
using MAE = BelviLix.AutoDesign.Models.Extensions.AngleExtensions;
using MV2E = BelviLix.AutoDesign.Models.Extensions.Vector2Extensions;
using MV3E = BelviLix.AutoDesign.Models.Extensions.Vector3Extensions;
using MPI = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MV2 = BelviLix.AutoDesign.Models.Data.Numerics.Vector2;
using MV3 = BelviLix.AutoDesign.Models.Data.Numerics.Vector3;
using System.Linq;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Preparations.Models;

namespace BelviLix.AutoDesign.Models.Preparations.Services
{
    public class SpaceOrientationService : Interfaces.Services.ISpaceOrientationService
    {
        /// <summary>
        /// Rotate parameter (space) to new position defined by rotation angle.
        /// </summary>
        /// <param name="parameter">Routing parameter.</param>
        /// <param name="angle">Angle to rotate parameter data to.</param>
        /// <param name="clockwise">Set to true if angle needs to be computed in clockwise, false for counter clockwise.</param>
        public void RotateParameter(MI.IMADParameter parameter, MPI.IAngle angle, bool clockwise = true)
        {
            // The clockwise flag decides the rotation sense of the system built from the angle.
            var converted = ((MV.Angle)angle).ToCoordinateSystem2D(clockwise);

            OrientateParameterTo(parameter as MADParameter, converted);
        }

        /// <summary>
        /// Flip parameter (space) vertically to what the solution coordinate system is.
        /// </summary>
        /// <param name="parameter">Routing parameter.</param>
        public void FlipParameterVertically(MI.IMADParameter parameter)
        {
            // Negating Y mirrors the geometry about the X axis.
            OrientateParameter(parameter, new MV.CoordinateSystem2D(new MV.Vector2(1, 0), new MV.Vector2(0, -1)));
        }

        /// <summary>
        /// Flip parameter (space) horizontally to what the solution coordinate system is.
        /// </summary>
        /// <param name="parameter">Routing parameter.</param>
        public void FlipParameterHorizontally(MI.IMADParameter parameter)
        {
            // Negating X mirrors the geometry about the Y axis.
            OrientateParameter(parameter, new MV.CoordinateSystem2D(new MV.Vector2(-1, 0), new MV.Vector2(0, 1)));
        }

        /// <summary>
        /// Orientate parameter based on the orientation reference input parameter.
        /// </summary>
        /// <param name="parameter">Parameter to orientate.</param>
        /// <param name="orientationRef">Reference where to base the orientation calculation from.</param>
        /// <returns>System in which the parameter geometry was oriented to.</returns>
        public MV.ICoordinateSystem2D OrientateParameter(MI.IMADParameter parameter, Enums.OrientationReference orientationRef)
        {
            return OrientateParameter(parameter as MADParameter, orientationRef);
        }

        /// <summary>
        /// Orientate parameter to given system.
        /// </summary>
        /// <param name="parameter">Parameter to orientate.</param>
        /// <param name="system">Coordinate system to orientate parameter to.</param>
        public void OrientateParameter(MI.IMADParameter parameter, MV.ICoordinateSystem2D system)
        {
            OrientateParameterTo(parameter as MADParameter, system as MV.CoordinateSystem2D);
        }
        
        /// <summary>
        /// Orientate result to given system.
        /// </summary>
        /// <param name="result">Routing result.</param>
        /// <param name="system">Coordinate system to orientate result to.</param>
        public void OrientateResult(MI.IMADResult result, MV.ICoordinateSystem2D system)
        {
            OrientateResult(result as MADResult, system as MV.CoordinateSystem2D);
        }

        /// <summary>
        /// Check if the coordinate system is valid (legal) and not identical to the default XY.
        /// </summary>
        /// <param name="system">System in which geometry has been oriented when routing was done.</param>
        public bool IsValidNonDefaultCoordinateSystem(MV.ICoordinateSystem2D system)
        {
            if (system == null) return false;

            if(system.XAxis == null || system.YAxis == null)
            {
                return false;
            }

            // A zero-length axis cannot define a coordinate direction.
            if ((system.XAxis.X == 0 && system.XAxis.Y == 0) ||
                    (system.YAxis.X == 0 && system.YAxis.Y == 0))
            {
                return false;
            }

            // Exact comparison: an identity system carrying rounding noise passes here as
            // non-default. DoesRequireOrientation applies the tolerance afterwards.
            if (system.XAxis.X == 1 && system.XAxis.Y == 0 &&
                system.YAxis.X == 0 && system.YAxis.Y == 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Orientates setup area boundaries and obstacles based on given CoordinateSystem.
        /// </summary>
        /// <param name="parameter">Routing parameter to orientate.</param>
        /// <param name="orientationRef">Reference where to base the orientation calculation from.</param>
        /// <returns>System in which parameter geometry was oriented to.</returns>
        public MV.CoordinateSystem2D OrientateParameter(MADParameter parameter, Enums.OrientationReference orientationRef)
        {
            if (parameter?.Space == null)
            {
                throw new ArgumentNullException("parameter.Space");
            }

            // A coordinate system already stored in the route options takes precedence over one
            // computed from the space.
            MV.CoordinateSystem2D system = parameter?.Options?.RouteOptions?.CoordinateSystem2D
                ?? FindOptimalCoordinateSystem(parameter.Space, orientationRef);

            if (system == null)
            {
                throw new ArgumentException("Unable to get a valid coordinate system for given space.", "parameter.Space");
            }

            if (DoesRequireOrientation(system) == true)
            {
                OrientateParameterTo(parameter, system);
            }
            else
            {
                // When no orientation is applied, the identity system is returned so callers can
                // still pass it to OrientateResult. That call then changes nothing.
                system = new MV.CoordinateSystem2D(new MV.Vector2(1, 0), new MV.Vector2(0, 1));
            }

            return system;
        }

        /// <summary>
        /// Orientates setup area boundaries and obstacles based on given CoordinateSystem.
        /// </summary>
        /// <param name="parameter">Routing parameter to orientate.</param>
        /// <param name="system">BelviLix coordinate system to be used to orientate space geometry.</param>
        /// <returns>System in which parameter geometry was oriented to.</returns>
        public MV.CoordinateSystem2D OrientateParameterTo(MADParameter parameter, MV.CoordinateSystem2D system)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            if (system == null)
            {
                throw new ArgumentNullException("system");
            }

            // Start points in the route options are moved with the space geometry, so they stay in
            // the same coordinates as rooms, obstacles and terminals.
            OrientateOptionsTo(parameter.Options, system);
            OrientateSpaceTo(parameter.Space, system);
            
            // Stores the system used on the parameter, so the same system can later be handed to
            // OrientateResult to map routes back.
            parameter.Options.RouteOptions.CoordinateSystem2D = system;

            return system;
        }

        /// <summary>
        /// Orientates option objects to given orientation system.
        /// </summary>
        /// <param name="options">BelviLix routing options to be oriented.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateOptionsTo(Data.Parameter.Options options, MV.CoordinateSystem2D system)
        {
            OrientateRouteOptionsTo(options.RouteOptions, system);
        }

        /// <summary>
        /// Orientates option object to given orientation system.
        /// </summary>
        /// <param name="options">BelviLix routing options to be oriented.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateRouteOptionsTo(Data.Parameter.RouteOptions options, MV.CoordinateSystem2D system)
        {
            for (int i = 0; i < options.StartList.Count; i++)
            {
                OrientateRoutePointTo(options.StartList[i], system);
            }
        }

        /// <summary>
        /// Orientate Space objects based on the orientation reference input parameter.
        /// </summary>
        /// <param name="space">Routing space.</param>
        /// <param name="orientationRef">Reference where to base the orientation calculation from.</param>
        /// <returns>System in which the space was oriented to.</returns>
        public MV.CoordinateSystem2D OrientateSpace(Data.Parameter.Space space, Enums.OrientationReference orientationRef)
        {
            if (space == null)
            {
                throw new ArgumentNullException("space");
            }

            var optSystem = FindOptimalCoordinateSystem(space, orientationRef);

            // The optimal system is applied only when it differs from the default and axis-aligned
            // systems. Otherwise the space is left as is and identity is returned.
            if (DoesRequireOrientation(optSystem) == true)
            {
                OrientateSpaceTo(space, optSystem);
            }
            else
            {
                optSystem = new MV.CoordinateSystem2D(new MV.Vector2(1, 0), new MV.Vector2(0, 1));
            }

            return optSystem;
        }

        /// <summary>
        /// Orientates space geometry based on given coordinate system.
        /// </summary>
        /// <param name="space">BelviLix routing space to be oriented.</param>
        /// <param name="system">BelviLix coordinate system to be used to orientate space geometry.</param>
        public void OrientateSpaceTo(Data.Parameter.Space space, MV.CoordinateSystem2D system)
        {
            if (space == null)
            {
                throw new ArgumentNullException("space");
            }

            if (system == null)
            {
                throw new ArgumentNullException("system");
            }

            foreach (var item in space.Rooms)
            {
                OrientateRoomTo(item, system);
            }

            foreach (var item in space.Obstacles)
            {
                OrientateObstacleTo(item, system);
            }

            foreach (var item in space.Terminals)
            {
                OrientateTerminalTo(item, system);
            }
        }

        /// <summary>
        /// Orientates room to given orientation system.
        /// </summary>
        /// <param name="room">BelviLix routing room.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateRoomTo(Data.Parameter.Room room, MV.CoordinateSystem2D system)
        {
            OrientateGeometryTo(room.Geometry, system);
        }

        /// <summary>
        /// Orientates obstacle to given orientation system.
        /// </summary>
        /// <param name="obstacle">BelviLix routing obstacle.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateObstacleTo(Data.Parameter.Obstacle obstacle, MV.CoordinateSystem2D system)
        {
            OrientateGeometryTo(obstacle.Geometry, system);
        }

        /// <summary>
        /// Orientates terminal to given orientation system.
        /// </summary>
        /// <param name="terminal">BelviLix routing terminal.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateTerminalTo(Data.Parameter.Terminal terminal, MV.CoordinateSystem2D system)
        {
            OrientateGeometryTo(terminal.Geometry, system);

            foreach (var item in terminal.ConnectionPoints)
            {
                OrientateConnectionPointTo(item, system);
            }
        }

        /// <summary>
        /// Orientate connection point to given orientation system.
        /// </summary>
        /// <param name="connection">BelviLix routing connection point.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateConnectionPointTo(Data.Parameter.ConnectionPoint connection, MV.CoordinateSystem2D system)
        {
            connection.Position = OrientateVector3To(connection.Position, system);
            // Direction is mapped with the same linear formula as Position. There is no
            // translation, so a direction stays a direction. Z is kept.
            connection.Direction = OrientateVector3To(connection.Direction, system);
        }

        /// <summary>
        /// Orientates geometry to given orientation system.
        /// </summary>
        /// <param name="geometry">BelviLix routing geometry.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateGeometryTo(MV.Geometry geometry, MV.CoordinateSystem2D system)
        {
            switch (geometry.Type)
            {
                case ME.GeometryType.None:
                    // Geometry of unknown type is left unchanged.
                    break;
                case ME.GeometryType.Extrusion:
                    OrientateExtrusionGeometryDataTo(geometry.Data as MV.ExtrusionGeometryData, system);
                    break;
                case ME.GeometryType.Insert:
                case ME.GeometryType.BoundingBoxData:
                case ME.GeometryType.RevSurface:
                    // These geometry types make orientation fail rather than leaving parts of the
                    // space in a different coordinate system.
                    throw new NotSupportedException("Re-orienting the given geometry type (" + geometry.Type.ToString() + ") is not yet supported.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Orientates selection of extrusion geometry data to given orientation system
        /// </summary>
        /// <param name="data">BelviLix routing extrusion geometry data</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateExtrusionGeometryDataTo(MV.ExtrusionGeometryData data, MV.CoordinateSystem2D system)
        {
            OrientatePolygon2To(data.Outline, system);
        }

        /// <summary>
        /// Orientates polygon to given orientation system.
        /// </summary>
        /// <param name="polygon">BelviLix routing two dimensional polygon.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientatePolygon2To(MV.Polygon2 polygon, MV.CoordinateSystem2D system)
        {
            for (int i = 0; i < polygon.Vertices.Count; i++)
            {
                polygon.Vertices[i] = OrientateVector2To(polygon.Vertices[i], system);
            }
        }

        /// <summary>
        /// Orientates two dimensional vector to given orientation system.
        /// </summary>
        /// <param name="vector">BelviLix routing two dimensional vector.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public MV.Vector2 OrientateVector2To(MV.Vector2 vector, MV.CoordinateSystem2D system)
        {
            //Case x1=0, y1=0:
            if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == true)
            {
                throw new ArgumentException("Coordinate system axis cannot be zero length!");
            }

            //Case x2=0, y2=0:
            if (system.YAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == true)
            {
                throw new ArgumentException("Coordinate system axis cannot be zero length!");
            }

            double a_out = 0;
            double b_out = 0;

            //Normal situation, desired:
            if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                    system.XAxis.Y.IsAlmostEqual(0, 0.000001) == false &&
                    system.YAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                    system.YAxis.Y.IsAlmostEqual(0, 0.000001) == false)
            {
                // Solves vector = a·XAxis + b·YAxis for (a, b), so the result is the vector
                // expressed in the system's own axes. Example: with XAxis (0.6, 0.8) and YAxis
                // (-0.8, 0.6), the vector (1, 0) gives b = -0.8 and a = 0.6. Check: 0.6·(0.6, 0.8)
                // − 0.8·(−0.8, 0.6) = (1, 0).
                b_out = (vector.Y / system.YAxis.Y - vector.X * system.XAxis.Y / (system.XAxis.X * system.YAxis.Y)) /
                        (1 - system.YAxis.X * system.XAxis.Y / (system.XAxis.X * system.YAxis.Y));

                a_out = (vector.X / system.XAxis.X) - b_out * (system.YAxis.X / system.XAxis.X);
            }

            //X aligned to coordinate system X.
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == true &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == false)
            {
                // XAxis.Y is near zero here, so the general formula, which divides by
                // XAxis.X·YAxis.Y, is reduced to avoid dividing by the vanishing term.
                a_out = (vector.X / system.XAxis.X) - (vector.Y * system.YAxis.X) / (system.YAxis.Y * system.XAxis.X);
                b_out = vector.Y / system.YAxis.Y;
            }

            //X aligned to coordinate system Y.
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == false)
            {
                // XAxis.X is near zero, so the roles of the vector's X and Y components are
                // swapped. This keeps every divisor non-zero.
                a_out = (vector.Y / system.XAxis.Y) - (vector.X * system.YAxis.Y) / (system.YAxis.X * system.XAxis.Y);
                b_out = vector.X / system.YAxis.X;
            }

            //Y aligned to coordinate system Y.
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == false)
            {
                // YAxis.X is near zero, so a comes directly from the X component and b from the
                // remainder.
                b_out = (vector.Y / system.YAxis.Y) - (vector.X * system.XAxis.Y) / (system.XAxis.X * system.YAxis.Y);
                a_out = vector.X / system.XAxis.X;
            }

            //Y aligned to coordinate system X.
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == true)
            {
                // YAxis.Y is near zero, so b is solved from the X component and a comes directly
                // from the Y component.
                b_out = (vector.X / system.YAxis.X) - (vector.Y * system.XAxis.X) / (system.XAxis.Y * system.YAxis.X);
                a_out = vector.Y / system.XAxis.Y;
            }

            //Both axes aligned to coordinate system axes:
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == true &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == false)
            {
                // The axes lie along X and Y, so each component is only scaled by its axis. With
                // axes (1, 0) and (0, -1), the vector (2, 3) becomes (2, -3).
                a_out = vector.X / system.XAxis.X;
                b_out = vector.Y / system.YAxis.Y;
            }

            //Axes aligned crosswise to coordinate system axes:
            else if (system.XAxis.X.IsAlmostEqual(0, 0.000001) == true &&
                system.XAxis.Y.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.X.IsAlmostEqual(0, 0.000001) == false &&
                system.YAxis.Y.IsAlmostEqual(0, 0.000001) == true)
            {
                // The axes are swapped onto each other, so components are exchanged and scaled.
                // With XAxis (0, 1) and YAxis (1, 0), the vector (2, 3) becomes (3, 2).
                b_out = vector.X / system.YAxis.X;
                a_out = vector.Y / system.XAxis.Y;
            }

            //All other alignment possibilities are taken care of above:
            else
            {
                // This is reached when both components of one axis are near zero on different
                // sides, for example XAxis (0, y) and YAxis (0, y'). Such axes are parallel, so
                // (a, b) cannot be solved.
                throw new ArgumentException($"Invalid coordinate system X: ({system.XAxis.X}, {system.XAxis.Y}), Y: ({system.YAxis.X}, {system.YAxis.Y}) for orientation.");
            }

            return new MV.Vector2(a_out, b_out);
        }

        /// <summary>
        /// Orientates three dimensional vector to given orientation system.
        /// </summary>
        /// <param name="vector">BelviLix routing three dimensional vector.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public MV3 OrientateVector3To(MV3 vector, MV.CoordinateSystem2D system)
        {
            // Only X and Y take part in the orientation. Z is copied unchanged.
            var vector2d = vector.To2D();
            vector2d = OrientateVector2To(vector2d, system);

            return new MV3(vector2d.X, vector2d.Y, vector.Z);
        }

        #region Find optimal coordinate systems.
        /// <summary>
        /// Finds a coordinate system that is optimal for the geometry in given space. The system is defined in BelviLix format.
        /// </summary>
        /// <param name="space">Routing space object.</param>
        /// <param name="orientationRef">Reference to find the optimal coordinate system.</param>
        public MV.CoordinateSystem2D FindOptimalCoordinateSystem(Data.Parameter.Space space, Enums.OrientationReference orientationRef)
        {
            var polygons = GetReferencePolygons(space, orientationRef);
            var optDir = FindOptimalXDirection(polygons);

            var x = new MV.Vector2(optDir.X, optDir.Y);
            // Y is X rotated 90° counter-clockwise, so the axes are always perpendicular and of
            // equal length. For example, X (0.6, 0.8) gives Y (-0.8, 0.6).
            var y = new MV.Vector2(-x.Y, x.X); //Y is always perpendicular to X;

            return new MV.CoordinateSystem2D()
            {
                XAxis = x,
                YAxis = y
            };
        }

        /// <summary>
        /// Chooses the outlines whose edge directions decide the orientation. With ExternalWalls,
        /// only obstacles of type ExternalWall are used, and all room outlines are used only when
        /// no such wall exists. With AllRooms, the room outlines are always added.
        /// </summary>
        private List<MPI.IPolygon2> GetReferencePolygons(Data.Parameter.Space space, Enums.OrientationReference orientationRef)
        {
            var polygons = new List<MPI.IPolygon2>();

            //First try external wall orientation reference:
            if (orientationRef == Enums.OrientationReference.ExternalWalls)
            {
                polygons.AddRange(space.Obstacles.Where(obs => obs.Type == ME.ObstacleType.ExternalWall)
                    .Select(obs => obs.Geometry.GetOutline()));
            }

            //If there was no external walls (or it wasn't the reference we wanted) then use all rooms.
            if (polygons.Count == 0 || orientationRef == Enums.OrientationReference.AllRooms)
            {
                polygons.AddRange(space.Rooms.Select(r => r.GetOutline()));
            }

            return polygons;
        }

        /// <summary>
        /// Finds the optimal direction for all polygons in BelviLix format. The optimal direction is based on the length of the polygon edges.
        /// Direction of longer edges are given more weight than directions of short edges.
        /// </summary>
        /// <param name="polygons">Polygons to find optimal orientation direction.</param>
        public MPI.IVector2 FindOptimalXDirection(List<MPI.IPolygon2> polygons)
        {
            // At least one polygon is needed. An empty space with no external walls or rooms fails
            // here.
            if (polygons == null || polygons.Any() == false)
            {
                throw new InvalidOperationException("No suitable geometry available");
            }

            var directions = new List<WeightedDirection>();
            foreach (var polygon in polygons)
            {
                MPI.IVector2 first = null;
                MPI.IVector2 prev = null;
                foreach (var vertex in polygon.Vertices)
                {
                    if (first != null)
                    {
                        AddDirection(directions, prev, vertex);
                    }
                    else first = vertex;

                    prev = vertex;
                }

                // Adds the closing edge from the last vertex back to the first, so every polygon
                // side counts once. For a rectangle this gives four directions, not three.
                AddDirection(directions, prev, first);
            }

            //Place all directions into sectors + 2x magnetic to other sector(s) to reorient align faults.
            var sectors = new Dictionary<int, List<WeightedDirection>>();
            foreach (var dir in directions)
            {
                // Each direction is truncated to whole degrees and counted in its own bin and in
                // the bins one degree either side. Edges 0.4° and 1.6° apart therefore both land
                // in bins 0, 1 and 2 and reinforce each other. Bins outside 0..180 are dropped.
                int angle = (int)Math.Truncate(dir.Angle.Value);
                for (int i = -1; i <= 1; i++)
                {
                    int modifiedAngle = angle + i;
                    if (modifiedAngle >= 0 && modifiedAngle <= 180)
                    {
                        AddDirection(sectors, dir, modifiedAngle);
                    }
                }
            }

            var sectorWeights = new Dictionary<int, double>();
            foreach (var item in sectors.Keys)
            {
                sectorWeights[item] = sectors[item].Sum(dir => dir.Weight);
            }

            // The heaviest one-degree bin wins. The output direction is the weight-summed
            // direction of every edge in that bin, not the bin's own angle.
            var maxWeightValue = sectorWeights.Max(kvp => kvp.Value);
            // When several bins tie within 1e-6, the first one found in the dictionary is taken.
            var heaviestSector = sectorWeights.First(pair => pair.Value.IsAlmostEqual(maxWeightValue, 0.000001));
            var weightedDirections = sectors[heaviestSector.Key];

            var dir_out = new MV.Vector2(
                weightedDirections.Sum(dir => dir.Direction.X * dir.Weight),
                weightedDirections.Sum(dir => dir.Direction.Y * dir.Weight));

            //This is the case e.g. with a house that has a circular plot
            //as the weights for X and Y are 0.
            //The weighted sum of the directions gets very complicated
            //with the angles and their differences etc... so we just go with the first one.
            if (dir_out.Length() == 0)
            {
                dir_out = (MV.Vector2)weightedDirections.First(dir => dir.Direction.Length() != 0).Direction;
            }

            //The case where x or y coordinate difference is smaller than the tolerance ie
            //x = 0.000001 etc. So these are the cases where the house polygon is a square or
            //a rectangle but not quite.
            if (dir_out.Length() > 0.01)
            {
                dir_out = dir_out.UnitVector();
            }
            else dir_out = new MV.Vector2(0, 0);

            //Special case for houses that have equal directions (one is inverted)
            //Keeps default X axis for orientation.
            if (dir_out.X <= 0 && dir_out.Y <= 0)
            {
                dir_out = new MV.Vector2(-dir_out.X, -dir_out.Y);
            }

            return dir_out;
        }

        private void AddDirection(List<WeightedDirection> dirs, MPI.IVector2 start, MPI.IVector2 end)
        {
            // Each edge's direction is folded into the upper half-plane by negating it when its
            // angle is negative. Edge A→B and edge B→A then share one angle in 0..180.
            var edge = end.Subtract(start);
            var length = edge.Length();

            // Zero-length edges, such as repeated vertices, are skipped. A unit vector and angle
            // cannot be taken from them.
            if (MVE.DoubleExtensions.IsAlmostEqual(length, 0, 0.000001))
            {
                return;
            }

            var normalized = edge.UnitVector();
            var angle = normalized.AngleInDegrees();

            // The weight is length·log10(length), which grows faster than the length. A 10-unit edge weighs
            // 10, a 100-unit edge weighs 200, and a 1-unit edge weighs 0. Edges shorter than 1 get
            // negative weight and pull their bin down.
            var data = new WeightedDirection()
            {
                Direction = angle.Value >= 0 ? normalized : normalized.Multiply(-1),
                Angle = angle.Value >= 0 ? angle : new MV.Angle(angle.Value + 180, ME.AngleUnits.Degrees),
                Weight = length * Math.Log10(length) //Weight the direction based on the distance of start and end.
            };

            dirs.Add(data);
        }

        private void AddDirection(Dictionary<int, List<WeightedDirection>> sectors, WeightedDirection direction, int angle)
        {
            List<WeightedDirection> directions = null;
            if (sectors.Keys.Contains(angle) == false)
            {
                directions = new List<WeightedDirection>() { direction };
                sectors[angle] = directions;
            }
            else sectors[angle].Add(direction);
        }
        #endregion

        /// <summary>
        /// Check if the given BelviLix coordinate system requires any orientation in regards to default column X & Y axis.
        /// </summary>
        /// <param name="system">System in which geometry has been oriented when routing was done.</param>
        /// <returns>True if system requires orientation, false otherwise.</returns>
        public bool DoesRequireOrientation(MV.CoordinateSystem2D system)
        {
            if (IsValidNonDefaultCoordinateSystem(system) == false) return false;

            var roundDigit = 4;

            //Tolerance is necessary due to Column limitation with coordinate precision
            if ((Math.Round(Math.Abs(system.XAxis.X), roundDigit) == 1 && Math.Round(system.XAxis.Y, roundDigit) == 0) ||
                    (Math.Round(system.XAxis.X, roundDigit) == 0 && Math.Round(Math.Abs(system.XAxis.Y), roundDigit) == 1))
            {
                if (Math.Round(system.YAxis.X, roundDigit) == 0 && Math.Round(Math.Abs(system.YAxis.Y), roundDigit) == 1 ||
                    Math.Round(Math.Abs(system.YAxis.X), roundDigit) == 1 && Math.Round(system.YAxis.Y, roundDigit) == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Orientates result geometry based on given CoordinateSystem.
        /// </summary>
        /// <param name="result">Routing result to orientate.</param>
        /// <param name="system">BelviLix coordinate system to be used to orientate geometry.</param>
        public void OrientateResult(MADResult result, MV.CoordinateSystem2D system)
        {
            // Mirrors the check made when the parameter was oriented. A default or axis-aligned
            // system left the input untouched, so the result is also left untouched.
            if (DoesRequireOrientation(system) == false)
            {
                return;
            }

            // Expresses the unit X and Y vectors in the routing system, giving the system that
            // undoes the earlier orientation. Routes solved in oriented coordinates are then
            // mapped back into the original plan coordinates.
            var x = new MV.Vector2(1, 0);
            var y = new MV.Vector2(0, 1);

            x = OrientateVector2To(x, system);
            y = OrientateVector2To(y, system);

            var inverseSystem = new MV.CoordinateSystem2D()
            {
                XAxis = x,
                YAxis = y
            };

            foreach (var solution in result.Solutions)
            {
                OrientateSolutionTo(solution, inverseSystem);
            }
        }

        /// <summary>
        /// Orientate result solution to given orientation system.
        /// </summary>
        /// <param name="solution">BelviLix routing result solution.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateSolutionTo(Data.Result.RoutingSolution solution, MV.CoordinateSystem2D system)
        {
            foreach (var route in solution.Routes)
            {
                OrientateRouteTo(route, system);
            }
        }

        /// <summary>
        /// Orientate result solution route to given orientation system.
        /// </summary>
        /// <param name="route">BelviLix routing result solution route.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateRouteTo(Data.Result.Route route, MV.CoordinateSystem2D system)
        {
            foreach (var segment in route.Segments)
            {
                OrientateSegmentTo(segment, system);
            }
        }

        /// <summary>
        /// Orients result solution route segment to given orientation system.
        /// </summary>
        /// <param name="segment">BelviLix routing result solution route segment.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateSegmentTo(Data.Result.RouteSegment segment, MV.CoordinateSystem2D system)
        {
            OrientateRoutePointTo(segment.Start, system);
            OrientateRoutePointTo(segment.End, system);
        }

        /// <summary>
        /// Orientate BelviLix routing route point to given orientation system.
        /// </summary>
        /// <param name="point">BelviLix routing route point.</param>
        /// <param name="system">BelviLix coordinate system.</param>
        public void OrientateRoutePointTo(Data.Result.RoutePoint point, MV.CoordinateSystem2D system)
        {
            point.Direction = OrientateVector3To(point.Direction, system);
            point.Position = OrientateVector3To(point.Position, system);
        }
    }
}

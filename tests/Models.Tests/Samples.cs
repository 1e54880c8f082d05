/*
 * Builds the request objects the model tests share. Turn rotates points, Extrusion turns an
 * outline into geometry, and the parameter builders combine them, so one angle rotates the room,
 * the radiator, its connection points and the start position together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;

namespace Models.Tests
{
    /// <summary>
    /// A radiator routing request: one 4 x 3 m room turned by the given angle, one radiator with supply and return;
    /// an underfloor-heating request: one 1.6 x 1.2 m room entered at its supply point.
    /// </summary>
    internal static class Samples
    {
        /// <summary>
        /// Rotates (x, y) about the origin by the given degrees, with positive angles going from +x
        /// towards +y. For example, Turn(100, 0, 90) gives about (0, 100).
        /// </summary>
        public static Vector2 Turn(double x, double y, double degrees)
        {
            var r = degrees * Math.PI / 180;
            return new Vector2(x * Math.Cos(r) - y * Math.Sin(r), x * Math.Sin(r) + y * Math.Cos(r));
        }

        /// <summary>
        /// Every point is turned by the same angle before it goes into the outline, and all
        /// extrusions are 2500 high.
        /// </summary>
        public static Geometry Extrusion(double degrees, params (double x, double y)[] pts) => new Geometry
        {
            Type = GeometryType.Extrusion,
            ExtrusionData = new ExtrusionGeometryData
            {
                Height = 2500,
                Outline = new Polygon2(pts.Select(p => Turn(p.x, p.y, degrees))),
            },
        };

        /// <summary>
        /// The connection point is turned like the outline, placed at height 100 and pointed
        /// straight down.
        /// </summary>
        private static ConnectionPoint Connection(ConnectionType type, double x, double y, double degrees)
        {
            var p = Turn(x, y, degrees);
            return new ConnectionPoint(type, new Vector3(p.X, p.Y, 100), new Vector3(0, 0, -1));
        }

        /// <summary>
        /// A second radiator, on the far wall of the sample's room.
        /// </summary>
        public static Terminal FarWallRadiator() => new Terminal
        {
            Id = "T2", Description = "Radiator", Type = TerminalType.Radiator,
            Geometry = Extrusion(0, (2500, 2800), (3500, 2800), (3500, 2900), (2500, 2900)),
            ConnectionPoints = new List<ConnectionPoint> { Connection(ConnectionType.Supply, 2550, 2850, 0), Connection(ConnectionType.Return, 3450, 2850, 0) },
        };

        /// <summary>
        /// The start point is turned, but its direction (1, 0) is not. The room outline repeats (0,
        /// 0) to close itself, while the radiator outline does not.
        /// </summary>
        public static MADParameter RadiatorParameter(double degrees = 0, bool mlEnabled = false) => new MADParameter
        {
            Options = new Options
            {
                CountryCode = "FI",
                DesignDomain = DesignDomain.RadiatorHeating,
                MLEnabled = mlEnabled,
                RouteOptions = new RouteOptions
                {
                    RouteConfigurationType = RouteConfigurationType.Parallel,
                    StartList = new List<RoutePoint> { new RoutePoint(Turn(100, 100, degrees), new Vector2(1, 0)) },
                    EndList = new List<RoutePoint>(),
                    SegmentSpacing = 100,
                    DenserPatternSegmentSpacing = 50,
                },
            },
            Space = new Space
            {
                Rooms = new List<Room>
                {
                    new Room { Id = "R1", Description = "Living room", Type = RoomType.Normal,
                        Geometry = Extrusion(degrees, (0, 0), (4000, 0), (4000, 3000), (0, 3000), (0, 0)) },
                },
                Obstacles = new List<Obstacle>(),
                Terminals = new List<Terminal>
                {
                    new Terminal { Id = "T1", Description = "Radiator", Type = TerminalType.Radiator,
                        Geometry = Extrusion(degrees, (1000, 100), (2000, 100), (2000, 200), (1000, 200)),
                        ConnectionPoints = new List<ConnectionPoint>
                        {
                            Connection(ConnectionType.Supply, 1050, 150, degrees),
                            Connection(ConnectionType.Return, 1950, 150, degrees),
                        } },
                },
            },
        };

        /// <summary>
        /// The room is not rotated. Its start point (0, 100) sits on the left wall, and with no
        /// terminals the Terminals list is empty rather than null.
        /// </summary>
        public static MADParameter UnderfloorParameter() => new MADParameter
        {
            Options = new Options
            {
                CountryCode = "FI",
                DesignDomain = DesignDomain.UnderfloorHeating,
                RouteOptions = new RouteOptions
                {
                    RouteConfigurationType = RouteConfigurationType.Meander,
                    StartList = new List<RoutePoint> { new RoutePoint(new Vector2(0, 100), new Vector2(1, 0)) },
                    EndList = new List<RoutePoint>(),
                    SegmentSpacing = 200,
                    WallClearance = 100,
                },
            },
            Space = new Space
            {
                Rooms = new List<Room>
                {
                    new Room { Id = "R1", Description = "Bathroom", Type = RoomType.Normal,
                        Geometry = Extrusion(0, (0, 0), (1600, 0), (1600, 1200), (0, 1200), (0, 0)) },
                },
                Obstacles = new List<Obstacle>(),
                Terminals = new List<Terminal>(),
            },
        };
    }
}

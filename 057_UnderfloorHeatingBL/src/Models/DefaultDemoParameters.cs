/*
 * Builds a fixed demo setup for underfloor heating routing: five rooms that tile an 8300 by 6400
 * floor, four obstacles, a manifold, pipe sizing rules and viewer colours. Every property getter
 * creates new objects on each read, so a caller can change what it gets without affecting later
 * reads. DefaultParameters ties the pieces together by embedding DefaultSpace and naming room 116
 * as the active room. The terminal GUIDs are the only shared state, made once per process when the
 * class is first used.
 */
using SyveRia.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Drawing;

namespace UnderfloorHeating.BL.Models
{
    public static class DefaultDemoParameters
    {

        /// <summary>
        /// Created once at type initialization, so the ids differ between runs but stay the same
        /// for every DefaultSpace read within one process; only the Basin2 entry is used below.
        /// </summary>
        private static readonly Dictionary<string, string> TerminalGuids = new Dictionary<string, string>
        {
            ["Basin1"] = System.Guid.NewGuid().ToString(),
            ["Basin2"] = System.Guid.NewGuid().ToString(),
            ["Shower"] = System.Guid.NewGuid().ToString(),
            ["Toilet"] = System.Guid.NewGuid().ToString(),
        };


        /// <summary>
        /// Read only by DefaultParameters here; each read rebuilds the rooms and obstacles from
        /// scratch.
        /// </summary>
        private static AutoRouterSpace DefaultSpace
        {
            get
            {
                // All three costs are 1, so every room weighs the same; roomCost reaches the
                // Konferens rooms through wt, corridorCost reaches the Kontor rooms through wo,
                // and the Korridor room uses costForOtherCells.
                double roomCost = 1;
                double corridorCost = 1;
                double costForOtherCells = 1;

                double wt = roomCost;
                double wo = corridorCost;
                // The polygons tile 0..8300 by 0..6400 with no gaps: 116 takes the left 3600-wide
                // strip, 115 and 114 split the lower right up to y 3600, 135 sits top right from y
                // 5300, and the six-point Korridor polygon fills the L-shaped rest, so shared
                // edges such as x 5950 must match exactly.
                AutoRouterRoom[] rooms = new[]
                {
                    new AutoRouterRoom
                    {
                        // For the rectangular rooms TextPoint3D is the centre, e.g. (1800, 3200)
                        // is half of 3600 by 6400; the corridor's label point is not its centroid.
                        Type = "Konferens",
                        Name = "116",
                        Cost = wt,
                        AreaPoints = new[]
                        {
                            new Point2<double>(0, 0),
                            new Point2<double>(3600, 0),
                            new Point2<double>(3600, 6400),
                            new Point2<double>(0, 6400)
                        },
                        TextPoint3D = new Point3D(1800, 3200, 0)
                    },new AutoRouterRoom
                    {
                        Type = "Kontor",
                        Name = "115",
                        Cost = wo,
                        AreaPoints = new[]
                        {
                            new Point2<double>(3600, 0),
                            new Point2<double>(5950, 0),
                            new Point2<double>(5950, 3600),
                            new Point2<double>(3600, 3600)
                        },
                        TextPoint3D = new Point3D(4775, 1800, 0)
                    },new AutoRouterRoom
                    {
                        Type = "Kontor",
                        Name = "114",
                        Cost = wo,
                        AreaPoints = new[]
                        {
                            new Point2<double>(5950, 0),
                            new Point2<double>(8300, 0),
                            new Point2<double>(8300, 3600),
                            new Point2<double>(5950, 3600)
                        },
                        TextPoint3D = new Point3D(7125, 1800, 0)
                    },new AutoRouterRoom
                    {
                        Type = "Konferens",
                        Name = "135",
                        Cost = wt,
                        AreaPoints = new[]
                        {
                            new Point2<double>(5950, 5300),
                            new Point2<double>(8300, 5300),
                            new Point2<double>(8300, 6400),
                            new Point2<double>(5950, 6400)
                        },
                        TextPoint3D = new Point3D(7125, 5850, 0)
                    },new AutoRouterRoom
                    {
                        Type = "Korridor",
                        Name = "127",
                        Cost = costForOtherCells,
                        AreaPoints = new[]
                        {
                            new Point2<double>(3600, 3600),
                            new Point2<double>(8300, 3600),
                            new Point2<double>(8300, 5300),
                            new Point2<double>(5950, 5300),
                            new Point2<double>(5950, 6400),
                            new Point2<double>(3600, 6400)
                        },
                        TextPoint3D = new Point3D(7125, 4600, 0)
                    }
                };

                // The box starts 100 below and left of the rooms and spans 8500 per axis to 8400,
                // so the floor sits inside with a margin; 8500 is 170 steps of GridLength 50. The
                // obstacles are two structural elements, one amenity and one terminal carrying the
                // Basin2 GUID from TerminalGuids.
                return new AutoRouterSpace
                {
                    AngleDeg = 0,
                    GridLength = 50,
                    LeftBottomPoint = new Point3<double>(-100, -100, 0),
                    Size = new Point3<double>(8500, 8500, 3000),
                    Rooms = rooms,
                    Obstacles = new[]
                    {
                        Obstacle.FromBoundingBox(new Point3<double>(-200,3200,1500), new Point3<double>(400,6400,3000), ObstacleType.StructuralElement),
                        Obstacle.FromBoundingBox(new Point3<double>(4150,-200,1500), new Point3<double>(8300,400,3000), ObstacleType.StructuralElement),
                        Obstacle.FromBoundingBox(new Point3<double>(1200,5900,1500), new Point3<double>(1000,1000,3000), ObstacleType.Amenity,1),
                        Obstacle.FromBoundingBox(new Point3<double>(1700,100,1000), new Point3<double>(300,200,300), ObstacleType.Terminal,1,TerminalGuids["Basin2"])
                    }
                };
            }
        }


        /// <summary>
        /// Ordered by rising diameter: the four smallest allow a MaxVelocity of 3 and the three
        /// from 28 upward allow 1.5. A new list is returned on each read.
        /// </summary>
        public static List<SizingCriteria> DefaultSizingCriterias
        {
            get
            {
                return new List<SizingCriteria>
                {
                    new SizingCriteria
                    {
                        Diameter = 12,
                        MaxVelocity = 3
                    },
                    new SizingCriteria
                    {
                        Diameter = 15,
                        MaxVelocity = 3
                    },
                    new SizingCriteria
                    {
                        Diameter = 18,
                        MaxVelocity = 3
                    },
                    new SizingCriteria
                    {
                        Diameter = 22,
                        MaxVelocity = 3
                    },
                    new SizingCriteria
                    {
                        Diameter = 28,
                        MaxVelocity = 1.5
                    },
                    new SizingCriteria
                    {
                        Diameter = 35,
                        MaxVelocity = 1.5
                    },
                    new SizingCriteria
                    {
                        Diameter = 42,
                        MaxVelocity = 1.5
                    },
                };
                                

            }


            
        }

      
        



        /// <summary>
        /// The active room "116" is the 3600 by 6400 Konferens room, while the manifold at (5000,
        /// 3000) lies inside room 115 (x 3600..5950, y 0..3600). PipeDistanceFromWall 50 equals one
        /// GridLength and DistanceBetweenPipesMain 300 equals six. CableTray sets no
        /// OpacityPercentage, so it keeps that type's default.
        /// </summary>
        public static UnderfloorHeatingParameters DefaultParameters
        {
            get
            {
                return new UnderfloorHeatingParameters
                {
                    Space = DefaultSpace,
                    MinPercentageNearWall = 70,
                    ActiveRoomName = "116",
                    PreferredHeightFactor = 5,
                    IgnoreDistanceForReturnRouteFollow = 1000,
                    DistanceBetweenPipesMain = 300,
                    PipeDistanceFromWall = 50,
                    ManifoldInfo = new Manifold
                    {
                        Code = "JT-1",
                        Id = "JT-1",
                        Position = new Point3<double>(5000, 3000, 700),
                        Size = new Point3<double>(1000, 200, 400),
                        RotationAngleDeg = 0,
                        MaxCircuits=12
                    },

                    ObstacleColors = new Dictionary<string, ObstacleColorDefinition>
                    {
                        ["WaterPoint"] = new ObstacleColorDefinition { Color = Color.Blue, OpacityPercentage = 15 },
                        ["Duct"] = new ObstacleColorDefinition { Color = Color.Red, OpacityPercentage = 60 },
                        ["Pipe"] = new ObstacleColorDefinition { Color = Color.Green, OpacityPercentage = 60 },
                        ["CableTray"] = new ObstacleColorDefinition { Color = Color.Blue }
                    }
                };
            }
        }
    }
}

/*
 * Builds legacy routing inputs from an auto-design parameter: radiator-connection route
 * parameters, or underfloor-heating branch-and-bound parameters with their user parameters. Before
 * the radiator conversion, the ApplyDefaultValues helpers write weights into the rooms and
 * obstacles of the passed parameter. Each obstacle gets its type's difficulty level. Rooms get
 * their type's cost, either all rooms or, when ML is enabled, only structure rooms. The underfloor
 * path uses only the first room. It splits obstacles into external walls and other obstacles, adds
 * a synthetic wall when both sets are empty, and snaps the start point onto the router's room
 * outline.
 */
using System.ComponentModel;
using System.Reflection;
using MathNet.Numerics;
using SyveRia.Adapter.Extensions.Data.Parameter;
using SyveRia.Adapter.Extensions.MathNetNumerics;
using SyveRia.Adapter.Extensions.MAD.Data.Parameter;
using SyveRia.Adapter.Interfaces.Parameter;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Double.Solvers;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Parameters;
using UnderfloorHeating.Common.Models;
using DefaultValues = SyveRia.Adapter.DefaultValues;
using IObstacle = BelviLix.AutoDesign.Models.Interfaces.Data.Parameter.IObstacle;
using IRoom = BelviLix.AutoDesign.Models.Interfaces.Data.Parameter.IRoom;
using IWeighable = BelviLix.AutoDesign.Models.Interfaces.Data.Parameter.IWeighable;
using ObstacleType = BelviLix.AutoDesign.Models.Enums.ObstacleType;
using RoomType = BelviLix.AutoDesign.Models.Enums.RoomType;
using RoutingParameters = SyveRia.Models.RoutingParameters;
using MLRoutingParameters = BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating.RoutingParameters;

namespace SyveRia.Adapter.Extensions.MAD;

public static class MADParameterExtensions
{
    public static RadiatorConnectionsRouteParameters ToLegacyRadiator(this IMADParameter parameter)
    {
        // A null Options or an MLEnabled of false or null takes the non-ML weighting. Both
        // branches mutate the incoming parameter's rooms and obstacles before they are converted
        // below.
        if (parameter?.Options?.MLEnabled != true)
        {
            parameter.ApplyDefaultValues();
        }
        else
        {
            parameter.ApplyDefaultValuesML();
        }
        return new RadiatorConnectionsRouteParameters
        {
            Options = parameter?.Options.ToLegacyRadiator(),
            Radiators = parameter.Space?.Terminals.ToList().ConvertAll(t => t.ToLegacyRadiator()),
            Space = parameter.Space.ToLegacy(parameter?.Options?.RoutePreferences)
        };
    }
    
    /// <summary>
    /// Returns the distance from pt to the segment p1–p2 and sets closest to the nearest point on
    /// it. For example, with p1 (0,0), p2 (10,0) and pt (5,3), t is 0.5, closest is (5,0) and the
    /// distance is 3. With pt (-4,3), t is -0.4, so closest clamps to p1 and the distance is 5.
    /// </summary>
    private static double FindDistanceToSegment(Point2D pt, Point2D p1, Point2D p2, out Point2D closest)
    {
        double dx = p2.X - p1.X;
        double dy = p2.Y - p1.Y;
        // A zero-length segment would make the projection below divide by zero, so it is handled
        // as a plain point-to-point distance.
        if ((dx == 0) && (dy == 0)) 
        {
            closest = p1;
            dx = pt.X - p1.X;
            dy = pt.Y - p1.Y;
            return Math.Sqrt((dx * dx) + (dy * dy));
        }
    
        // t is pt's projection onto the segment's direction, expressed as a fraction of its
        // length. Values outside 0 to 1 fall beyond an endpoint and are clamped in the branches
        // below.
        double t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / (dx * dx + dy * dy);
        if (t < 0){
            closest = new Point2D(p1.X, p1.Y);
            dx = pt.X - p1.X;
            dy = pt.Y - p1.Y;
        } else if (t > 1){
            closest = new Point2D(p2.X, p2.Y);
            dx = pt.X - p2.X;
            dy = pt.Y - p2.Y;
        } else{
            closest = new Point2D(p1.X + t * dx, p1.Y + t * dy);
            dx = pt.X - closest.X;
            dy = pt.Y - closest.Y;
        }
        return Math.Sqrt((dx * dx) + (dy * dy));
    }
    
    /// <summary>
    /// Only the first room is used. The start point may come from the ML metadata, but it is always
    /// snapped at the end to a point of the router's room outline.
    /// </summary>
    public static BranchAndBoundRouteParameters ToLegacyUFH(this IMADParameter parameter)
    {
        UserParameters userParameters = parameter.ToLegacyUserParameters();
        
        AutoRouterRoom? room = parameter.Space.Rooms.FirstOrDefault()?.ToLegacy();
        if (room == null)
        {
            throw new ArgumentException("At least one room is required", nameof(parameter));
        }

        RoutingParameters routingParameters = new RoutingParameters();
        
        // The first entry of the start list, flattened to 2D. If the list is empty, this is the
        // default Point2D.
        var enteringPoint= parameter.Options.RouteOptions.StartList
            .Select(spt => new Point2D(spt.Position.X, spt.Position.Y))
            .FirstOrDefault();
        
        var startPoint = enteringPoint;
        // When ML metadata is present, each property whose name and type both match a
        // RoutingParameters property is copied by reflection. The rest fall through to the switch
        // for conversion.
        if (parameter.Options.MLMeta is MLRoutingParameters meta)
        {
            var metaProperties     = meta.GetType().GetProperties();
            var routingControlProp = routingParameters.GetType().GetProperties();
            foreach (PropertyInfo mlProp in metaProperties)
            {
                var prop = routingControlProp.FirstOrDefault(p => p.Name == mlProp.Name);
                if (prop != null && mlProp.PropertyType == prop.PropertyType)
                {
                    prop.SetValue(routingParameters, mlProp.GetValue(meta));
                    continue;
                }

                switch (mlProp.Name)
                {
                    case nameof(MLRoutingParameters.PathFollowCellPreference):
                        prop.SetValue(routingParameters, (PathFollowCellPreference)mlProp.GetValue(meta));
                        break;  
                    // StartPoint arrives as two relative floats scaled by the room area's size and
                    // shifted by its offset. For example, [0.5, 0.25] with size (8,4) and offset
                    // (2,1) gives (6,2).
                    case nameof(MLRoutingParameters.StartPoint):
                        float[] sp = (float[])mlProp.GetValue(meta);
                        var (size, offset) = room.Area.GetSizeAndOffset();
                        startPoint = new Point2D(sp[0] * size.X + offset.X, sp[1] * size.Y + offset.Y);
                        break;
                }
            }
        }
        // Only obstacles typed ExternalWall become walls, each matched against the room area;
        // ToLegacyWall throws if no perimeter edge lines up.
        List<ExternalWall> externalWalls = parameter.Space.Obstacles
            .Where(obs => obs.Type == ObstacleType.ExternalWall)
            .Select(ow => ow.ToLegacyWall(room.Area))
            .ToList();
        // Every obstacle for which IsWall() is false becomes a routing obstacle, regardless of its
        // type.
        List<Obstacle> nonWallObstacles = parameter.Space.Obstacles
            .Where(obs => obs.IsWall() == false)
            .Select(nonWall => nonWall.ToLegacy())
            .ToList();
        
        // add an artificial wall if no wall exists
        var isFake = false;
        // A synthetic wall is added only when there are neither external walls nor non-wall
        // obstacles.
        if (externalWalls.Count == 0 && nonWallObstacles.Count == 0)
        {
            isFake = true;
        }
        
        if (isFake)
        {
            // strategy - select the longest segment that is the farthest from the starting point
            var bestEdgeIndex = -1;
            var bestScore     = -1d;
            var roomMaxLength = room.Area.Edges.Select(e => e.Length).Max();
            
            for (int i = 0; i < room.Area.Edges.Count(); i++)
            {
                var edge = room.Area.Edges.ToList()[i];
                var lengthScore   = edge.Length / roomMaxLength;
                var distanceScore = FindDistanceToSegment(enteringPoint, edge.StartPoint, edge.EndPoint, out _) / roomMaxLength;
                // Both scores are relative to the room's longest edge, and edges whose distance to
                // the entering point is at most a tenth of that length are skipped. For example,
                // with a longest edge of 10, a 10-long edge 6 away scores 0.8 + 0.12 = 0.92. A
                // 5-long edge 10 away scores only 0.4 + 0.2 = 0.6.
                var netScore      = 0.8 * lengthScore + 0.2 * distanceScore;
                if (netScore > bestScore && distanceScore > 0.1)
                {
                    bestScore     = netScore;
                    bestEdgeIndex = i;
                }
            }
            var bestEdge      = room.Area.Edges.ToList()[bestEdgeIndex];
            externalWalls.Add(new ExternalWall()
            {
                Description = "Fake",
                InnerLine   = new Line2D(bestEdge.StartPoint, bestEdge.EndPoint),
                Id          = "FakeWall"
            });
            // With the synthetic wall, the cold area is set to 1000 and denser piping near the
            // external wall is turned off, overriding what ToLegacyUserParameters derived.
            userParameters.ColdAreaDistance                = 1000;
            userParameters.ThickerPipingNearExternalWall   = false;
        }
        
        var parameters = new BranchAndBoundRouteParameters(userParameters)
        {
            DistanceFromWall                = parameter.Options.RouteOptions.WallClearance,
            PipeDistance                    = parameter.Options.RouteOptions.SegmentSpacing,
            ThickerPipeDistance             = (int)parameter.Options.RouteOptions.DenserPatternSegmentSpacing,
            IgnoreFailedResults             = DefaultValues.UnderFloorHeating.IgnoreFailedResults,
            MaxTimeMs                       = DefaultValues.UnderFloorHeating.MaxSearchTimeMs,
            UserTimeOutMs                   = parameter.Options.RoutingTimeoutMs,
            RoutingMethod                   = parameter.Options.RouteOptions.RouteConfigurationType.ToLegacyUFH(),
            Obstacles                       = nonWallObstacles,
            RoutingControlParams            = routingParameters,
            Room                            = room,
            ExternalWalls                   = externalWalls,
            StartPoint                      = startPoint,
            EnteringPoint                   = enteringPoint,
            MaxEmptyAreaPercentage          = DefaultValues.UnderFloorHeating.MaxEmptyAreaPercentage,
            PathFollowAfterOneRound         = DefaultValues.UnderFloorHeating.PathFollowAfterOneRound,
            StopOnFirstResult               = DefaultValues.UnderFloorHeating.StopOnFirstResult,
            RouterSetting                   = DefaultValues.UnderFloorHeating.RouterSetting,
            PostProcessOperations           = DefaultValues.UnderFloorHeating.PostProcessOperations,
            FlagUseExperimentalVersion      = false
        };

        // The start point set above is replaced by a vertex of the active room's outline. If any
        // outline indices lie on external walls, the nearest of those points is used. Otherwise
        // the nearest point of the whole outline is used.
        var points = parameters.Ufh2DEnvParameters.ActiveRoom.AreaPoints.Select(p => p.ToPoint2D()).ToList();
        var externalWallsIndicesList = UnderfloorHeating.Common.Helpers.CommonFunctions
            .GetStartEndExternalWallsIndices(parameters.Ufh2DEnvParameters, parameters.UserParameters, points).Item2;
        if (externalWallsIndicesList.Count == 0)
        {
            parameters.StartPoint = points[UnderfloorHeating.Common.Helpers.CommonFunctions.GetClosestPointIndexInArray(startPoint, points)];
        }
        else
        {
            var pointsOnExternalWalls = externalWallsIndicesList.Select(i => points[i]).ToList();
            parameters.StartPoint = pointsOnExternalWalls[
                UnderfloorHeating.Common.Helpers.CommonFunctions.GetClosestPointIndexInArray(
                    startPoint, pointsOnExternalWalls)];
        }
        
        return parameters;
    }

    /// <summary>
    /// Copies spacing, clearance, cold-area width, route length and timeout from the options.
    /// Search time, even spacing and entry-point use come from defaults.
    /// </summary>
    public static UserParameters ToLegacyUserParameters(this IMADParameter param)
    {
        bool hasExternalWall = param.Space.Obstacles.Any(obs => obs.Type == ObstacleType.ExternalWall);
        return new UserParameters
        {
            DistanceFromWall                = param.Options.RouteOptions.WallClearance,
            PipeDistance                    = param.Options.RouteOptions.SegmentSpacing,
            ThickerPipeDistance             = param.Options.RouteOptions.DenserPatternSegmentSpacing,
            ThickerPipingNearExternalWall   =  hasExternalWall && param.Options.RouteOptions.DenserPatternSegmentSpacing > 0.001 && param.Options.RouteOptions.SegmentSpacing != param.Options.RouteOptions.DenserPatternSegmentSpacing,
            ColdAreaDistance                = param.Space.ColdAreaWidth,
            MaxAvailablePipeLength          = param.Options.RouteOptions.MaxRouteLength,
            FlagEvenPipeDistance            = DefaultValues.UnderFloorHeating.FlagEvenPipeDistance,
            TargetRoutingPattern            = param.Options.RouteOptions.RouteConfigurationType.ToLegacyUFH(),
            MaxSearchTimeMS                 = DefaultValues.UnderFloorHeating.MaxSearchTimeMs,
            MaxTimeOutMS                    = param.Options.RoutingTimeoutMs,
            UseEntryPoint                   = DefaultValues.UnderFloorHeating.UseEntryPoint
        };
    }
    
    /// <summary>
    /// Returns early when there is no Space. Obstacles are weighted as in the common helper, but
    /// rooms get a cost weight only when typed Structure and weighable.
    /// </summary>
    private static void ApplyDefaultValuesML(this IMADParameter parameter)
    {
        if (parameter?.Space is null)
        {
            return;
        }
        ApplyDefaultValuesCommon(parameter);

        if (parameter.Space.Rooms != null)
        {
            foreach (IRoom room in parameter.Space.Rooms)
            {
                if (room.Type == RoomType.Structure)
                {
                    if (room is IWeighable structure)
                    {
                        structure.Weight = (float) room.Type.ToCost();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Unlike the ML variant, every weighable room gets the cost of its room type.
    /// </summary>
    private static void ApplyDefaultValues(this IMADParameter parameter)
    {
        if (parameter?.Space is null)
        {
            return;
        }
        
        ApplyDefaultValuesCommon(parameter);
        
        if (parameter.Space.Rooms != null)
        {
            foreach (IRoom room in parameter.Space.Rooms)
            {
                if (room is IWeighable weighable)
                {
                    weighable.Weight = (float) room.Type.ToCost();
                }
            }
        }
    }
    
    /// <summary>
    /// Expects a non-null Space, which both callers check first. Each weighable obstacle's weight
    /// becomes its type's difficulty level.
    /// </summary>
    private static void ApplyDefaultValuesCommon(this IMADParameter parameter)
    {
        if (parameter.Space.Obstacles != null)
        {
            foreach (IObstacle obstacle in parameter.Space.Obstacles)
            {
                if (obstacle is IWeighable weighable)
                {
                    weighable.Weight = (float) obstacle.Type.GetDifficultyLevel();
                }
            }
        }
    }
}

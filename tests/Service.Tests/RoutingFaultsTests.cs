using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using RadiatorConnections.BL.Interfaces;
using SyveRia.Adapter.Extensions.MAD;
using Xunit;
using static Service.Tests.RoutingJobsTests;
using Samples = global::Models.Tests.Samples;

namespace Service.Tests
{
    /// <summary>
    /// Radiator requests routed as the app routes them: 013's router from the AppInstaller container.
    /// </summary>
    [Collection("Service")]
    public class RoutingFaultsTests
    {
        public RoutingFaultsTests(ServiceHost host) { }

        private static IMADResult Route(MADParameter parameter) =>
            ((AutomaticDesignRouter)DIContainer.Instance.Resolve<IAutomaticDesignRouter>()).RunRouting(parameter);

        [Fact]
        public void A_larger_room_routes_after_a_smaller_one()
        {
            // The app's routing service lives as long as the app; each request routes on its own grid.
            AssertRouted(Route(Samples.RadiatorParameter(mlEnabled: true)));
            var larger = Samples.RadiatorParameter(mlEnabled: true);
            larger.Space.Rooms[0].Geometry = Samples.Extrusion(0, (0, 0), (8000, 0), (8000, 3000), (0, 3000), (0, 0));
            larger.Options.RouteOptions.StartList[0] = new RoutePoint(new Vector2(7900, 2900), new Vector2(-1, 0));
            AssertRouted(Route(larger));
        }

        [Fact]
        public void A_start_point_above_the_floor_routes_the_return_leg_straight_to_tee()
        {
            // Straight to tee (same direction systems, as 055's rc_demo.json has it) routes the return
            // leg from the start back along the supply. 019 lets radiator requests through only as
            // Parallel or Serial, so the request is converted as 046 converts it and routed by the
            // container's route finder.
            var parameter = Samples.RadiatorParameter(mlEnabled: true);
            parameter.Space.Terminals.Add(Samples.FarWallRadiator());
            parameter.Options.RouteOptions.RouteConfigurationType = RouteConfigurationType.StraightToTee;
            parameter.Options.RouteOptions.StartList[0] = new RoutePoint(new Vector2(100, 100), new Vector2(1, 0), 300);
            var routeFinder = DIContainer.Instance.Resolve<IRadiatorConnectionsRouteFinderService>();
            Assert.True(routeFinder.FindRoutes(parameter.ToLegacyRadiator()).ResultsFound);
        }

        [Fact]
        public void A_room_walled_by_each_wall_kind_routes()
        {
            // 018's four wall kinds, one on each side of the room.
            var parameter = Samples.RadiatorParameter(mlEnabled: true);
            foreach (var (type, x0, y0, x1, y1) in new[] { (ObstacleType.WallExternal, 0, -200, 4000, 0), (ObstacleType.WallInternal, 4000, 0, 4200, 3000),
                (ObstacleType.WallHeated, 0, 3000, 4000, 3200), (ObstacleType.Partition, -200, 0, 0, 3000) })
                parameter.Space.Obstacles.Add(new Obstacle { Id = type.ToString(), Description = "Wall", Type = type,
                    Geometry = Samples.Extrusion(0, (x0, y0), (x1, y0), (x1, y1), (x0, y1)) });
            AssertRouted(Route(parameter));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Enums;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Parameters;
using SyveRia;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Xunit;

namespace RadiatorConnections.Tests
{
    public class RouteFinderTests
    {
        // 054 wired as the SyveRia adapter's dependency installer wires it: the router's installer
        // on a container with the typed factory facility, then 054's own installer.
        private static IRadiatorConnectionsRouteFinderService CreateRouteFinder()
        {
            var container = new WindsorContainer().AddFacility<TypedFactoryFacility>();
            SyveRiaModule.Container = container;
            container.Install(new ModuleInsteller(false));
            container.Install(new RadiatorConnections.BL.Installers.ModuleInstaller());
            return container.Resolve<IRadiatorConnectionsRouteFinderService>();
        }

        // A radiator on the floor with its connections 450 mm either side of its centre, both
        // pointing down.
        private static Radiator Radiator(double x, double y) => new Radiator
        {
            CenterPosition = new Point3D(x, y, 300),
            Size = new Point3D(1000, 100, 500),
            SupplyConnection = new TerminalConnection { Position = new Point3D(x - 450, y, 100), Direction = new Point3D(0, 0, -1) },
            ReturnConnection = new TerminalConnection { Position = new Point3D(x + 450, y, 100), Direction = new Point3D(0, 0, -1) },
        };

        // One 6 m by 4 m room with two radiators under its bottom wall; the heat source is in the
        // top left corner.
        private static RadiatorConnectionsRouteParameters Parameters(params Polygon2D[] holes) => new RadiatorConnectionsRouteParameters
        {
            Space = new AutoRouterSpace
            {
                LeftBottomPoint = new Point3<double>(0, 0, 0),
                Size = new Point3<double>(6000, 4000, 3000),
                GridLength = 100,
                Rooms = new List<AutoRouterRoom>
                {
                    new AutoRouterRoom { Id = "R1", Name = "R1", Type = "Living", Area = new Polygon2D(new Point2D(0, 0), new Point2D(6000, 0), new Point2D(6000, 4000), new Point2D(0, 4000)) },
                },
                Holes = holes.ToList(),
            },
            Radiators = new List<Radiator> { Radiator(1500, 300), Radiator(4500, 300) },
            Options = new RadiatorConnectionOptions
            {
                StartPoint = new Point3D(300, 3700, 0),
                RouteRadiatorConnections = true,
                DistanceBetweenSupplyAndReturnPipesMm = 100,
                RougherGridLength = 200,
                BendFactor = 3,
            },
        };

        [Fact]
        public void TwoRadiatorsInARoomAreRoutedToTheirConnections()
        {
            var parameters = Parameters();
            var radiators = parameters.Radiators.ToList();

            var results = CreateRouteFinder().FindRoutes(parameters);

            Assert.True(results.ResultsFound);
            foreach (var result in results.Results)
            {
                Assert.True(result.RouteFound);
                Assert.True(result.MainRoute.SupplyRoute.First().DistanceTo(parameters.Options.StartPoint) <= 100);
                // Each radiator has its own supply and return route, and each ends at that
                // radiator's connection (within the 50 mm connection grid).
                Assert.Equal(radiators.Select(r => r.Id.ToString()), result.RadiatorRoutes.Select(r => r.RadiatorReference));
                foreach (var route in result.RadiatorRoutes)
                {
                    var radiator = radiators.Single(r => r.Id.ToString() == route.RadiatorReference);
                    Assert.True(route.SupplyRoute.First().DistanceTo(radiator.SupplyConnection.Position) <= 50);
                    Assert.True(route.ReturnRoute.First().DistanceTo(radiator.ReturnConnection.Position) <= 50);
                }
            }
        }

        [Fact]
        public void ConnectionRoutesMeetTheMainRouteHeightWhenTheSpaceFloorIsOffTheConnectionGrid()
        {
            // The space reaches 120 mm below the floor: not a whole number of 50 mm connection
            // grid cells under the main route (at the start point's height, 0).
            var parameters = Parameters();
            parameters.Space.LeftBottomPoint = new Point3<double>(0, 0, -120);
            parameters.Space.Size = new Point3<double>(6000, 4000, 3120);

            var results = CreateRouteFinder().FindRoutes(parameters);

            Assert.True(results.ResultsFound);
            Assert.All(results.Results.SelectMany(result => result.RadiatorRoutes), route =>
            {
                Assert.Equal(parameters.Options.StartPoint.Z, route.SupplyRoute.Last().Z, 3);
                Assert.Equal(parameters.Options.StartPoint.Z, route.ReturnRoute.Last().Z, 3);
            });
        }

        [Fact]
        public void RadiatorWhoseConnectionCannotBeReachedIsLeftWithoutConnectionRoutes()
        {
            // A shaft (a hole of the space) stands where the second radiator's return connection is.
            var parameters = Parameters(new Polygon2D(new Point2D(4800, -100), new Point2D(5100, -100), new Point2D(5100, 500), new Point2D(4800, 500)));
            var first = parameters.Radiators.First();

            var results = CreateRouteFinder().FindRoutes(parameters);

            // The main routes are still found; only the reached radiator gets connection routes.
            Assert.True(results.ResultsFound);
            Assert.All(results.Results, result =>
                Assert.Equal(new[] { first.Id.ToString() }, result.RadiatorRoutes.Select(r => r.RadiatorReference)));
        }

        [Fact]
        public void UnreachableRadiatorInNoRoomGetsItsNearFieldPoints()
        {
            // It must leave its room, but no room finder is given, so no room holds it.
            var target = new RadiatorRoutingTarget(Radiator(1500, 300), RadiatorPrimaryPoint.SupplyConnection, isReachable: false);

            var pointSet = target.GetNearFieldPointSet(100);

            Assert.Equal((1500, 300), (pointSet.PrimaryPoint.Int2.X, pointSet.PrimaryPoint.Int2.Y));
            Assert.NotEmpty(pointSet.SecondaryPoints);
        }
    }
}

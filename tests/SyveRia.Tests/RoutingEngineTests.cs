using System.Collections.Generic;
using System.Linq;
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using MathNet.Spatial.Euclidean;
using SyveRia;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Services;
using Xunit;

namespace SyveRia.Tests
{
    public class RoutingEngineTests
    {
        // The engine wired as the adapter's dependency installer wires it: the static container
        // is set and the module installer runs on a container with the typed factory facility.
        private static IWindsorContainer CreateContainer()
        {
            var container = new WindsorContainer().AddFacility<TypedFactoryFacility>();
            SyveRiaModule.Container = container;
            container.Install(new ModuleInsteller(false));
            return container;
        }

        private static AutoRouterRoom Room(string id, double x0, double x1) => new AutoRouterRoom
        {
            Id = id, Name = id, Type = "Living", Cost = 1,
            Area = new Polygon2D(new Point2D(x0, 0), new Point2D(x1, 0), new Point2D(x1, 3000), new Point2D(x0, 3000)),
        };

        private static AutoRouterSpace Space(List<AutoRouterRoom> rooms, params Obstacle[] obstacles) => new AutoRouterSpace
        {
            LeftBottomPoint = new Point3<double>(0, 0, 0),
            Size = new Point3<double>(4000, 3000, 100),
            GridLength = 100,
            Rooms = rooms,
            Obstacles = obstacles.ToList(),
        };

        private static McRoutingOptions Options() => new McRoutingOptions { PipeSize = 20, ObstacleOffset = 10, Use2D = true, Angle90Cost = 2 };

        private static ShortestRouteResult Route(IWindsorContainer container, AutoRouterSpace space, Point3<double> from, Point3<double> to, McRoutingOptions options)
        {
            var router = container.Resolve<IMcAutoRouter>();
            var target = new GenericRoutingTarget(RoutingTargetType.Device, new ProxyPoint(to));
            var provider = SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(space, from, target, options, container.Resolve<IGridBuilder>());
            return router.GetShortestPath(provider, space.Rooms, options);
        }

        [Fact]
        public void RadiatorRoomWithAnObstacleIsRoutedAroundIt()
        {
            var container = CreateContainer();
            // A wall piece from the floor edge up to y = 2200 between the two radiators.
            var obstacle = Obstacle.FromBoundingBox(new Point3<double>(2000, 1100, 50), new Point3<double>(400, 2200, 100), ObstacleType.Wall, 1000);
            var space = Space(new List<AutoRouterRoom> { Room("R1", 0, 4000) }, obstacle);
            var radiator1 = new Point3<double>(550, 1050, 50);
            var radiator2 = new Point3<double>(3450, 1050, 50);

            var result = Route(container, space, radiator1, radiator2, Options());

            Assert.True(result.RouteFound);
            var path = result.Path.Select(p => p.ToPoint3D()).ToList();
            Assert.True(path.First().DistanceTo(radiator1.ToPoint3D()) <= 100);
            Assert.True(path.Last().DistanceTo(radiator2.ToPoint3D()) <= 100);
            for (var i = 1; i < path.Count; i++)
            {
                var a = path[i - 1].ToPoint2D();
                var b = path[i].ToPoint2D();
                // Points every 10 mm along the segment stay outside the obstacle.
                var steps = (int)(a.DistanceTo(b) / 10) + 1;
                for (var s = 0; s <= steps; s++)
                {
                    var p = a + (b - a) * ((double)s / steps);
                    Assert.False(obstacle.Polygon2D.EnclosesPoint(p), $"route point {p} lies in the obstacle");
                }
            }
        }

        [Fact]
        public void RoomWithNoWayThroughEndsInTheFailureResult()
        {
            var container = CreateContainer();
            // A shaft (a hole of the space) runs across the whole room between the two radiators.
            var space = Space(new List<AutoRouterRoom> { Room("R1", 0, 4000) });
            space.Holes.Add(new Polygon2D(new Point2D(1800, -100), new Point2D(2200, -100), new Point2D(2200, 3100), new Point2D(1800, 3100)));

            var result = Route(container, space, new Point3<double>(550, 1050, 50), new Point3<double>(3450, 1050, 50), Options());

            Assert.False(result.RouteFound);
            // The search ran out of cells: the parts are empty, not the null of a caught exception.
            Assert.Empty(result.PathParts);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Parameters;
using SyveRia;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace RadiatorConnections.Tests
{
    public class RouteFinderTests
    {
        private readonly ITestOutputHelper _out;
        public RouteFinderTests(ITestOutputHelper o) { _out = o; }

        // 054 wired as the adapter's dependency installer wires it: the router's installer on a
        // container with the typed factory facility, then 054's own installer.
        internal static IWindsorContainer CreateContainer()
        {
            var container = new WindsorContainer().AddFacility<TypedFactoryFacility>();
            SyveRiaModule.Container = container;
            container.Install(new ModuleInsteller(false));
            container.Install(new RadiatorConnections.BL.Installers.ModuleInstaller());
            return container;
        }

        private static AutoRouterRoom Room(string id, double x0, double y0, double x1, double y1) => new AutoRouterRoom
        {
            Id = id, Name = id, Type = "Living", Cost = 1,
            Area = new Polygon2D(new Point2D(x0, y0), new Point2D(x1, y0), new Point2D(x1, y1), new Point2D(x0, y1)),
        };

        private static Radiator Radiator(double x, double y) => new Radiator
        {
            CenterPosition = new Point3D(x, y, 300),
            Size = new Point3D(1000, 100, 500),
            SupplyConnection = new TerminalConnection { Position = new Point3D(x - 450, y, 100), Direction = new Point3D(0, 0, -1) },
            ReturnConnection = new TerminalConnection { Position = new Point3D(x + 450, y, 100), Direction = new Point3D(0, 0, -1) },
        };

        public static double StartX = 300, StartY = 3700;
        [Theory]
        [InlineData(300,3700,1500,300,4500,300)][InlineData(300,3700,1500,300,4500,3700)][InlineData(300,300,1500,3700,4500,3700)][InlineData(3000,3700,1500,300,4500,300)][InlineData(300,2000,2000,300,4000,300)][InlineData(300,3700,1500,300,5700,2000)]
        public void TwoRadiatorsInARoomAreRoutedToTheirConnections(double sx, double sy, double r1x, double r1y, double r2x, double r2y)
        {
            StartX = sx; StartY = sy;
            var container = CreateContainer();
            var finder = container.Resolve<IRadiatorConnectionsRouteFinderService>();
            var radiators = new List<Radiator> { Radiator(r1x, r1y), Radiator(r2x, r2y) };
            var parameters = new RadiatorConnectionsRouteParameters
            {
                Space = new AutoRouterSpace
                {
                    LeftBottomPoint = new Point3<double>(0, 0, 0),
                    Size = new Point3<double>(6000, 4000, 3000),
                    GridLength = 100,
                    Rooms = new List<AutoRouterRoom> { Room("R1", 0, 0, 6000, 4000) },
                },
                Radiators = radiators,
                Options = new RadiatorConnectionOptions
                {
                    StartPoint = new Point3D(StartX, StartY, 50),
                    RouteRadiatorConnections = true,
                    DistanceBetweenSupplyAndReturnPipesMm = 100,
                    MainPipeSizeMm = 20,
                    RougherGridLength = 200,
                    BendFactor = 3,
                },
            };

            var results = finder.FindRoutes(parameters);
            _out.WriteLine($"{results.Results.Count} results, {results.RoutingTimeMs} ms");
            foreach (var r in results.Results)
            {
                _out.WriteLine("main supply: " + string.Join(" ", r.MainRoute.SupplyRoute.Select(p => $"({p.X},{p.Y},{p.Z})")));
                _out.WriteLine("main return: " + string.Join(" ", r.MainRoute.ReturnRoute.Select(p => $"({p.X},{p.Y},{p.Z})")));
                foreach (var rr in r.RadiatorRoutes)
                {
                    _out.WriteLine(rr.RadiatorReference + " supply: " + string.Join(" ", rr.SupplyRoute.Select(p => $"({p.X},{p.Y},{p.Z})")));
                    _out.WriteLine(rr.RadiatorReference + " return: " + string.Join(" ", rr.ReturnRoute.Select(p => $"({p.X},{p.Y},{p.Z})")));
                }
            }
            Assert.True(results.ResultsFound);
        }
    }
}

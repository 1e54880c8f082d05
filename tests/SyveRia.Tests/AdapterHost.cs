using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.ModelBuilder.Inspectors;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Module;
using SyveRia.Adapter.Services;
using Xunit;

namespace SyveRia.Tests
{
    /// <summary>
    /// The adapter as the service app wires it: AppInstaller installs 013's logic, whose dependency
    /// installer installs 046's Installer and DependencyInstaller (and through it 045 and 054); the
    /// router's legacy routing service is 046's SyveRiaLegacyService, as App.StartLegacyWPF takes it.
    /// </summary>
    public class AdapterHost
    {
        public AdapterHost()
        {
            // Under Mono the WPF members of the underfloor heating preview's shape builder cannot be
            // loaded, so the property-injection inspector, which reads every property, is taken off.
            var container = new WindsorContainer();
            var builder = container.Kernel.ComponentModelBuilder;
            builder.Contributors.OfType<PropertiesDependenciesModelInspector>().ToList().ForEach(builder.RemoveContributor);
            AppInstaller.InitializeServices(new StartupOptions(AppRunMode.Background, false, false), container);
            Service = (SyveRiaLegacyService)((AutomaticDesignRouter)DIContainer.Instance.Resolve<IAutomaticDesignRouter>()).LegacyRoutingService;
        }

        public SyveRiaLegacyService Service { get; }

        private static Geometry Extrusion(params (double x, double y)[] pts) => new Geometry
        {
            Type = GeometryType.Extrusion,
            ExtrusionData = new ExtrusionGeometryData { Height = 2500, Outline = new Polygon2(pts.Select(p => new Vector2(p.x, p.y))) },
        };

        public static Terminal Radiator(string id, double x, double y = 100) => new Terminal
        {
            Id = id, Description = "Radiator", Type = TerminalType.Radiator,
            Geometry = Extrusion((x, y), (x + 1000, y), (x + 1000, y + 100), (x, y + 100)),
            ConnectionPoints = new List<ConnectionPoint>
            {
                new ConnectionPoint(ConnectionType.Supply, new Vector3(x + 50, y + 50, 100), new Vector3(0, 0, -1)),
                new ConnectionPoint(ConnectionType.Return, new Vector3(x + 950, y + 50, 100), new Vector3(0, 0, -1)),
            },
        };

        public static Room Room(string id, double x0, double x1) => new Room
        {
            Id = id, Description = "Living room", Type = RoomType.Normal,
            Geometry = Extrusion((x0, 0), (x1, 0), (x1, 3000), (x0, 3000), (x0, 0)),
        };

        public static Obstacle Column(string id, double x0, double x1, double y0, double y1) => new Obstacle
        {
            Id = id, Description = "Column", Type = ObstacleType.COLUMN,
            Geometry = Extrusion((x0, y0), (x1, y0), (x1, y1), (x0, y1)),
        };

        /// <summary>
        /// A radiator request as the service app's callers send it (ML on: see 046's room costs),
        /// the main line starting at (100, 100).
        /// </summary>
        public static MADParameter Parameter(List<Room> rooms, List<Terminal> terminals, params Obstacle[] obstacles) => new MADParameter
        {
            Options = new Options
            {
                CountryCode = "FI",
                DesignDomain = DesignDomain.RadiatorHeating,
                MLEnabled = true,
                RouteOptions = new RouteOptions
                {
                    RouteConfigurationType = RouteConfigurationType.Parallel,
                    StartList = new List<RoutePoint> { new RoutePoint(new Vector2(100, 100), new Vector2(1, 0)) },
                    EndList = new List<RoutePoint>(),
                    SegmentSpacing = 100,
                    DenserPatternSegmentSpacing = 50,
                },
            },
            Space = new Space { Rooms = rooms, Obstacles = obstacles.ToList(), Terminals = terminals },
        };
    }

    [CollectionDefinition("Adapter")]
    public class AdapterCollection : ICollectionFixture<AdapterHost> { }
}

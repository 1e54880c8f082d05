using System;
using System.IO;
using System.Linq;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Enums;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using SyveRia.Adapter.Services;
using UnderfloorHeating.Common.Models;
using Xunit;

namespace ML.Tests
{
    /// <summary>
    /// Joins the ML parts the way the service does (SyveRia.Adapter's DependencyInstaller): the
    /// Common installer, the scoring installer first, the host's scoring defaults, the ML service
    /// installer last, and the host's MADParameter to legacy UFH conversion.
    /// </summary>
    public class MLHost
    {
        public MLHost()
        {
            var app = new ApplicationInfo(AppType.UnitTest, "ML Tests", new Version(1, 0, 0));
            ConfigurationService.Initialize(new ConfigurationArgs
            {
                CurrentApp = app, DesignApp = app, PlatformApp = app, TempPath = Path.GetTempPath(),
                LogType = LogType.None, DialogTechUsed = DialogTechType.Console,
            });
            Container = new WindsorContainer();
            Container.Install(new BelviLix.AutoDesign.Common.Module.Installer());
            Container.Install(new BelviLix.AutoDesign.ML.RadiatorConnections.Score.Module.Installer());
            Container.Register(
                Component.For<IRadiatorConnectionsDefaultValues>().Instance(new HostDefaults()),
                Component.For<IDefaultValuesProvider>().ImplementedBy<DefaultValuesProvider>());
            Container.Install(new BelviLix.AutoDesign.ML.Service.Module.Installer());
            DIContainer.Instance.Resolve<ITypeConversionServices>().AddConversion(
                typeof(MADParameter), typeof(BranchAndBoundRouteParameters), obj => Legacy);
        }

        public IWindsorContainer Container { get; }

        /// <summary>The legacy UFH parameters the host's conversion hands over.</summary>
        public static BranchAndBoundRouteParameters Legacy { get; set; }

        /// <summary>Scoring costs as a host sets them: walls 1, other obstacles 0.5; only walls attract.</summary>
        private class HostDefaults : IRadiatorConnectionsDefaultValues
        {
            private static readonly ObstacleType[] Types = Enum.GetValues(typeof(ObstacleType)).Cast<ObstacleType>().ToArray();
            public System.Collections.Generic.Dictionary<ObstacleType, double> ObstacleCosts { get; } =
                Types.ToDictionary(t => t, t => t.ToString().Contains("Wall") ? 1.0 : 0.5);
            public System.Collections.Generic.Dictionary<ObstacleType, double> NearObstacleDiscount { get; } =
                Types.ToDictionary(t => t, t => t.ToString().Contains("Wall") ? 1.0 : 0.0);
        }
    }

    [CollectionDefinition("ML")]
    public class MLCollection : ICollectionFixture<MLHost> { }
}

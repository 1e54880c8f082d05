/*
 * Sets up the module's Windsor dependency-injection container once, after configuring the shared
 * configuration service. The container can be made by Initialize, or the installer can be run
 * inside an outside container; either way, the static Container points to the container that ran
 * Install. Classes are registered by namespace, with services as singletons and factories and
 * models as transient.
 */
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Module
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class Installer : IWindsorInstaller
    {
        #region Properties

        private const string ModuleRootNamespace = "Score";
        internal static IWindsorContainer Container { get; private set; }
        #endregion

        #region Internal methods
        /// <summary>
        /// Builds the application info from the executing assembly's name and version, then runs
        /// the main initialisation.
        /// </summary>
        internal static void Initialize()
        {
            var appInfo = Assembly.GetExecutingAssembly().GetName();
            Initialize(new ApplicationInfo(AppType.ML_BelviLixRadiatorConnectionScore, appInfo.Name, appInfo.Version));
        }

        internal static void Initialize(IApplicationInfo appInfo)
        {
            // Runs only while no container exists, so repeated calls, or a prior Install into an
            // outside container, leave the configuration and registrations untouched.
            if (Container == null)
            {
                // The same application info serves as the current, design and platform app, with
                // WPF dialogs and logging turned off.
                var args = new ConfigurationArgs
                {
                    CurrentApp = appInfo,
                    DesignApp = appInfo,
                    PlatformApp = appInfo,
                    DialogTechUsed = DialogTechType.Wpf,
                    LogType = LogType.None,
                };

                ConfigurationService.Initialize(args);

                Container = new WindsorContainer();
                // Adds the typed-factory facility before installing, so factory interfaces can be
                // resolved.
                Container.AddFacility<TypedFactoryFacility>();
                Container.Install(new Installer());
            }
        }
        #endregion

        #region IWindsorInstaller members
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Stores whichever container installs this module, so Initialize will not build a
            // second one afterwards.
            Container = container;
            // Matches namespaces by substring, so sub-namespaces under Score.Services are
            // included, and registers each class under its default interfaces, which Windsor
            // matches by name.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Services") && CanResolve(c))
                .WithService.DefaultInterfaces().LifestyleSingleton());

            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Factories") && CanResolve(c))
                .WithService.DefaultInterfaces().LifestyleTransient());

            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Models") && CanResolve(c))
                .WithService.DefaultInterfaces().LifestyleTransient());
        }

        private static List<Type> Unresolvable { get; } = new List<Type>
        {
            typeof(IDefaultValuesProvider),
            typeof(IRadiatorConnectionsDefaultValues),
        };

        private static List<Type> HasCustomResolve { get; } = new List<Type>
        {
        };

        /// <summary>
        /// Skips any type listed in either exclusion list, which leaves its registration to other
        /// code.
        /// </summary>
        private bool CanResolve(Type type)
        {
            return !Unresolvable.Contains(type) && !HasCustomResolve.Contains(type);
        }
        #endregion
    }
}

/*
 * Registers the adapter assembly's services and models with a Windsor container, then fills the
 * shared resource service with user and developer messages for each error and info code, and adds
 * the MAD-to-BranchAndBoundRouteParameters conversion. Services are singletons matched by
 * namespace, while models and the design parameter provider factory are transient. Install may run
 * only once per container, because a static set records every container seen by any installer
 * instance. The two initialization steps run after registration and use the global
 * DIContainer.Instance.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using SyveRia.Adapter.Factories.Internal;
using SyveRia.Adapter.Extensions.Internal;
using BelviLix.AutoDesign.Common.Services;
using SyveRia.Adapter.Enums.Internal;
using BelviLix.AutoDesign.Models;
using SyveRia.Adapter.Extensions.MAD;
using UnderfloorHeating.Common.Models;
// ReSharper disable UnusedVariable

namespace SyveRia.Adapter.Module
{
    public class Installer : IWindsorInstaller
    {
        #region Static properties

        /// <summary>
        /// Static, so all Installer instances share it: a second Installer that installs into a
        /// container already used by another instance still hits the duplicate check.
        /// </summary>
        private static HashSet<IWindsorContainer> InstalledToContainers { get; } = new HashSet<IWindsorContainer>();

        #endregion

        #region Optionally overriden methods

        /// <summary>
        /// Root segment for the namespace filters below, giving "Adapter.Services" for services and
        /// "SyveRia.Adapter.Models" for models.
        /// </summary>
        private const string ModuleRootNamespace = "Adapter";
        #endregion

        #region Private static methods

        #endregion

        #region Implementation of IWindsorInstaller

        /// <summary>
        /// Holds the container passed to the last Install call on this instance; it stays null
        /// until Install runs.
        /// </summary>
        internal IWindsorContainer Container { get; private set; }

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // A duplicate install is refused rather than ignored, so registering the same
            // components twice in one container shows up as an exception here.
            if (InstalledToContainers.Contains(container))
            {
                throw new InvalidOperationException("Adapter module dependencies cannot be installed twice to the same container!");
            }

            InstalledToContainers.Add(container);

            Container = container;

            // Every type in this assembly whose namespace contains "Adapter.Services" is
            // registered as a singleton under its default interfaces plus its first interface, so
            // all resolves of such a service share one instance.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c?.Namespace.Contains($"{ModuleRootNamespace}.{"Services"}") == true)
                .WithService.DefaultInterfaces()
                .WithService.FirstInterface()
                .LifestyleSingleton());

            // The factory is registered by its concrete class with a transient lifestyle, so each
            // resolve creates a new factory, which receives its IDIContainer through the
            // constructor.
            container.Register(Component.For<DesignParameterProviderFactory>().LifestyleTransient());

            // Types under "SyveRia.Adapter.Models" are transient, so each resolve gets a
            // fresh instance.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c?.Namespace?.StartsWith($"SyveRia.{ModuleRootNamespace}.{"Models"}") == true)
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            // These run after the registrations above and use DIContainer.Instance, not the
            // container argument, to reach the resource and type conversion services.
            InitializeModuleResources();
            InitializeUFHTypeConversion();
        }

        private void InitializeModuleResources()
        {
            var resourceService = DIContainer.Instance.Resolve<IResourceService>();

            // Each user message is passed as a delegate, so the Resources property is read only
            // when the service invokes it, not at registration; the codes fall into generic, UFH
            // and RAD groups.
            resourceService.Register(ErrorCode.PARAMETER_MISSING, () => Resources.ErrorParameterMissing);
            resourceService.Register(ErrorCode.PARAMETER_INVALID, () => Resources.ErrorParameterInvalid);
            resourceService.Register(ErrorCode.PARAMETER_CONVERSION_FAILED, () => Resources.ErrorParameterConversionFailed);
            resourceService.Register(ErrorCode.ROUTING_FAILED, () => Resources.ErrorRoutingFailed);
            resourceService.Register(ErrorCode.DISPLAY_UI_FAILED, () => Resources.ErrorDisplayUIFailed);
            resourceService.Register(ErrorCode.RESULT_CONVERSION_FAILED, () => Resources.ErrorResultConversionFailed);

            resourceService.Register(ErrorCode.UFH_PARAMETER_CONVERSION_FAILED, () => Resources.ErrorUFHParameterConversionFailed);
            resourceService.Register(ErrorCode.UFH_ROUTING_FAILED, () => Resources.ErrorUFHRoutingFailed);
            resourceService.Register(ErrorCode.UFH_DISPLAY_UI_FAILED, () => Resources.ErrorUFHDisplayUIFailed);
            resourceService.Register(ErrorCode.UFH_RESULT_CONVERSION_FAILED, () => Resources.ErrorUFHResultConversionFailed);

            resourceService.Register(ErrorCode.RAD_PARAMETER_CONVERSION_FAILED, () => Resources.ErrorRADParameterConversionFailed);
            resourceService.Register(ErrorCode.RAD_ROUTING_FAILED, () => Resources.ErrorRADRoutingFailed);
            resourceService.Register(ErrorCode.RAD_DISPLAY_UI_FAILED, () => Resources.ErrorRADDisplayUIFailed);
            resourceService.Register(ErrorCode.RAD_RESULT_CONVERSION_FAILED, () => Resources.ErrorRADResultConversionFailed);

            // Only the two generic codes get these developer texts; PARAMETER_MISSING and
            // PARAMETER_INVALID have no UFH or RAD variants registered here.
            resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_MISSING, () => "No parameter was given for the operation or some casting step in the logic has failed.");

            resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_INVALID, () => "Parameter was invalid according to the validators. Please check the validation errors for more information.");

            // Each of the four texts is a const shared by the generic, UFH and RAD variant of the
            // same failure, so changing one string changes the developer message for all three
            // codes.
            const string parameterConversionFailedDev = "Failed to convert MAD parameter into generation 1 specific routing parameter.";
            resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_CONVERSION_FAILED, () => parameterConversionFailedDev);

            const string routingFailedDev = "Routing logic of the generation 1 engine has failed unexpectedly.";
            resourceService.RegisterDeveloperMessage(ErrorCode.ROUTING_FAILED, () => routingFailedDev);

            const string displayUIFailedDev = "Unable to display the requested 1st generation UI for the end user..";
            resourceService.RegisterDeveloperMessage(ErrorCode.DISPLAY_UI_FAILED, () => displayUIFailedDev);

            const string resultConversionFailedDev = "Failed to convert the generation 1 specific routing result back to MAD format.";
            resourceService.RegisterDeveloperMessage(ErrorCode.RESULT_CONVERSION_FAILED, () => resultConversionFailedDev);

            resourceService.RegisterDeveloperMessage(ErrorCode.UFH_PARAMETER_CONVERSION_FAILED, () => parameterConversionFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.UFH_ROUTING_FAILED, () => routingFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.UFH_DISPLAY_UI_FAILED, () => displayUIFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.UFH_RESULT_CONVERSION_FAILED, () => resultConversionFailedDev);

            resourceService.RegisterDeveloperMessage(ErrorCode.RAD_PARAMETER_CONVERSION_FAILED, () => parameterConversionFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.RAD_ROUTING_FAILED, () => routingFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.RAD_DISPLAY_UI_FAILED, () => displayUIFailedDev);
            resourceService.RegisterDeveloperMessage(ErrorCode.RAD_RESULT_CONVERSION_FAILED, () => resultConversionFailedDev);

            // Informational message codes get user-facing texts only, and no developer messages
            // are registered for them.
            resourceService.Register(MessageCode.ROUTING_REQUESTED, () => Resources.InfoRoutingReguested);
            resourceService.Register(MessageCode.PARAMETER_CONVERSION, () => Resources.InfoParameterConversion);
            resourceService.Register(MessageCode.ROUTING_START, () => Resources.InfoRoutingStart);
            resourceService.Register(MessageCode.ROUTING_END, () => Resources.InfoRoutingEnd);
            resourceService.Register(MessageCode.RESULT_CONVERSION, () => Resources.InfoResultConversion);
        }

        private void InitializeUFHTypeConversion()
        {
            var typeConversionService = DIContainer.Instance.Resolve<ITypeConversionServices>();

            // MADParameter to Generation1 BranchAndBoundRouteParameters conversion.
            typeConversionService.AddConversion(typeof(MADParameter), typeof(BranchAndBoundRouteParameters), obj =>
            {
                // A null argument casts to null, and the ?. then yields null instead of calling
                // ToLegacyUFH; any object that is not a MADParameter throws InvalidCastException.
                var madParameter = (MADParameter)obj;
                return madParameter?.ToLegacyUFH();
            });
        }
        #endregion
    }
}

/*
 * Routes a MAD parameter through one of two legacy engines, picked by its design domain. Radiator
 * heating uses a route finder resolved from the kernel for each call; underfloor heating uses the
 * injected branch-and-bound router. Both paths run in the same order: convert the parameter, raise
 * OnParameterConversionCompleted, route, raise OnRoutingCompleted, then convert back. Each step
 * runs inside Step, which logs its message and wraps any exception with the domain's step code.
 * The result that is converted back is read from the event args after listeners have run, so a
 * listener's replacement is the one converted.
 */
using System;
using System.Linq;
using Castle.MicroKernel;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using IAutoDesignService = SyveRia.Adapter.Interfaces.IAutoDesignService;
using RadiatorConnections.BL.Interfaces;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using SyveRia.Adapter.Enums;
using SyveRia.Adapter.Enums.Internal;
using SyveRia.Adapter.Extensions.Internal;
using SyveRia.Adapter.Extensions.Legacy;
using SyveRia.Adapter.Extensions.MAD;
using SyveRia.Adapter.Extensions.RadiatorConnections;
using SyveRia.Adapter.Extensions.UnderFloorHeating;
using SyveRia.Adapter.Factories.Internal;
using SyveRia.Adapter.Interfaces;
using SyveRia.Adapter.Models.Args;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;

namespace SyveRia.Adapter.Services
{
    /// <summary>
    /// The generation 1 routing service: a MAD parameter is converted into the radiator-connection
    /// or underfloor-heating parameter of the legacy engines, routed by them, and the legacy result
    /// is converted back. Listeners hear of the converted parameter and of the routing result, and
    /// may replace the result before it is converted back.
    /// </summary>
    public class SyveRiaLegacyService : IAutoDesignService
    {
        /// <summary>
        /// Resolved from the static container on first use and shared by all instances. Logging and
        /// error creation in every method, static ones included, go through it.
        /// </summary>
        private static Lazy<IAppServices> _Services { get; } = new Lazy<IAppServices>(() => DIContainer.Instance.Resolve<IAppServices>());
        private static IAppServices Services => _Services.Value;

        private readonly IKernel _kernel;
        private readonly IBranchAndBoundRouter _underfloorHeatingRouter;

        public SyveRiaLegacyService(IKernel kernel, IBranchAndBoundRouter underfloorHeatingRouter)
        {
            _kernel = kernel;
            _underfloorHeatingRouter = underfloorHeatingRouter;
        }

        public event OnParameterConversionCompletedHandler OnParameterConversionCompleted;

        public event OnRoutingCompletedHandler OnRoutingCompleted;

        public IMADResult Solve(IMADParameter parameter)
        {
            // A null parameter, or one without options, fails here before any provider is built.
            // Otherwise the factory picks the provider, and the provider overload checks the
            // parameter again.
            if (parameter?.Options == null)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.PARAMETER_MISSING);
            }
            return Solve(Services.Container.Resolve<DesignParameterProviderFactory>().Create(parameter));
        }

        public IMADResult Solve(IDesignParameterProvider parameterProvider)
        {
            var parameter = parameterProvider?.Parameter;
            if (parameter?.Options == null)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.PARAMETER_MISSING);
            }

            Services.Logger.LogMessage(MessageCode.ROUTING_REQUESTED);
            switch (parameter.Options.DesignDomain)
            {
                case DesignDomain.RadiatorHeating:
                    return SolveRadiatorConnections(parameterProvider, parameter);
                case DesignDomain.UnderfloorHeating:
                    // The underfloor path takes only the parameter, so the provider's custom costs
                    // and option values are not applied to it.
                    return SolveUnderfloorHeating(parameter);
                default:
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.PARAMETER_INVALID,
                        $"Design domain {parameter.Options.DesignDomain} has no generation 1 engine.");
            }
        }

        private IMADResult SolveRadiatorConnections(IDesignParameterProvider parameterProvider, IMADParameter parameter)
        {
            // The custom values are applied inside the conversion step. A failure there is
            // reported as a parameter conversion failure, and listeners see the parameter already
            // adjusted.
            var legacyParameter = Step(MessageCode.PARAMETER_CONVERSION, ErrorCode.RAD_PARAMETER_CONVERSION_FAILED, () =>
            {
                var converted = parameter.ToLegacyRadiator();
                ApplyCustomValues(parameterProvider, parameter, converted);
                return converted;
            });
            // Raised outside any step, so an exception from a listener is not wrapped with a
            // domain error code.
            OnParameterConversionCompleted?.Invoke(this, new OnParameterConversionCompleted(parameter, legacyParameter));

            var legacyResult = Step(MessageCode.ROUTING_START, ErrorCode.RAD_ROUTING_FAILED, () =>
            {
                // The route finder keeps the grid of the first space it routes, so each solve takes
                // its own from the container and releases it after.
                var radiatorRouter = _kernel.Resolve<IRadiatorConnectionsRouteFinderService>();
                try
                {
                    // RoutingEnded logs the end only when FindRoutes returns. If the router
                    // throws, that log is skipped and the error comes from Step.
                    return RoutingEnded(radiatorRouter.FindRoutes(legacyParameter));
                }
                finally
                {
                    _kernel.ReleaseComponent(radiatorRouter);
                }
            });

            // The args hold the engine's result, and the value read back for conversion below is
            // whatever the args hold after the listeners have run.
            var args = new OnRoutingCompletedArgs(legacyParameter, CreateMeta(parameter), legacyResult);
            OnRoutingCompleted?.Invoke(this, args);

            // The cast runs inside the conversion step, so a result replaced with another type
            // fails as a result conversion error.
            return Step(MessageCode.RESULT_CONVERSION, ErrorCode.RAD_RESULT_CONVERSION_FAILED, () => ((RadiatorConnectionsRouteResults)args.Result).ToMAD(parameter));
        }

        private IMADResult SolveUnderfloorHeating(IMADParameter parameter)
        {
            var legacyParameter = Step(MessageCode.PARAMETER_CONVERSION, ErrorCode.UFH_PARAMETER_CONVERSION_FAILED, () => parameter.ToLegacyUFH());
            OnParameterConversionCompleted?.Invoke(this, new OnParameterConversionCompleted(parameter, legacyParameter));

            var legacyResult = Step(MessageCode.ROUTING_START, ErrorCode.UFH_ROUTING_FAILED, () => RoutingEnded(_underfloorHeatingRouter.Route(legacyParameter)));

            var args = new OnRoutingCompletedArgs(legacyParameter, CreateMeta(parameter), legacyResult);
            OnRoutingCompleted?.Invoke(this, args);

            // ToMAD is called on the result alone, without the MAD parameter that the radiator
            // conversion receives.
            return Step(MessageCode.RESULT_CONVERSION, ErrorCode.UFH_RESULT_CONVERSION_FAILED, () => ((BranchAndBoundRouterResult)args.Result).ToMAD());
        }

        /// <summary>
        /// Logs the step's message and runs it; whatever it throws becomes an error with the step's
        /// error code.
        /// </summary>
        private static T Step<T>(MessageCode message, ErrorCode failure, Func<T> step)
        {
            try
            {
                // The log call sits inside the try, so a logger failure is also wrapped with the
                // step's error code.
                Services.Logger.LogMessage(message);
                return step();
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, failure, e);
            }
        }

        /// <summary>
        /// Passes the result through unchanged after logging the routing end, which lets it wrap a
        /// router call inside a step's lambda.
        /// </summary>
        private static T RoutingEnded<T>(T result)
        {
            Services.Logger.LogMessage(MessageCode.ROUTING_END);
            return result;
        }

        private static CommonArgsMeta CreateMeta(IMADParameter parameter) => new CommonArgsMeta
        {
            ViewerMode = parameter.Options.ViewerMode,
            ViewerTitle = parameter.Options.ViewerTitle,
        };

        /// <summary>
        /// The provider's option values replace the overridable factors, and its room costs the
        /// costs of the legacy rooms with the same id.
        /// </summary>
        private static void ApplyCustomValues(IDesignParameterProvider provider, IMADParameter parameter, RadiatorConnectionsRouteParameters legacyParameter)
        {
            // A null provider skips its part. The radiator and underfloor providers here return
            // null for both, so with them the converted parameter stays as the converter made it.
            var optionValues = provider.CustomOptionValueProvider;
            if (optionValues != null)
            {
                // Every member of OverridableDoubleOption is tried, but only those that the legacy
                // options report as supported are read and written.
                foreach (OverridableDoubleOption option in Enum.GetValues(typeof(OverridableDoubleOption)))
                {
                    if (legacyParameter.Options.IsOverridableOptionSupported(option))
                    {
                        var current = legacyParameter.Options.GetOverridableOptionValue(option);
                        // The current value goes in as the fallback: for a factor at 0.8, a
                        // provider that returns its fallback leaves the factor at 0.8.
                        legacyParameter.Options.SetOverridableOptionValue(option, optionValues.GetValue(option, current));
                    }
                }
            }

            var roomCosts = provider.CustomRoomCostProvider;
            if (roomCosts != null)
            {
                foreach (var room in parameter.Space.Rooms)
                {
                    // Rooms are matched by id. A MAD room with no legacy room of the same id is
                    // skipped, and when ids repeat only the first legacy room gets the cost.
                    var legacyRoom = legacyParameter.Space.Rooms.FirstOrDefault(r => r.Id == room.Id);
                    if (legacyRoom != null)
                    {
                        // As with the options, the legacy cost is the fallback handed to the
                        // provider.
                        legacyRoom.Cost = roomCosts.GetCostFor(room, legacyRoom.Cost);
                    }
                }
            }
        }
    }
}

using System;
using System.Linq;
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
using UnderfloorHeating.Common.Models;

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
        private static Lazy<IAppServices> _Services { get; } = new Lazy<IAppServices>(() => DIContainer.Instance.Resolve<IAppServices>());
        private static IAppServices Services => _Services.Value;

        private readonly IRadiatorConnectionsRouteFinderService _radiatorRouter;
        private readonly IBranchAndBoundRouter _underfloorHeatingRouter;

        public SyveRiaLegacyService(IRadiatorConnectionsRouteFinderService radiatorRouter, IBranchAndBoundRouter underfloorHeatingRouter)
        {
            _radiatorRouter = radiatorRouter;
            _underfloorHeatingRouter = underfloorHeatingRouter;
        }

        public event OnParameterConversionCompletedHandler OnParameterConversionCompleted;

        public event OnRoutingCompletedHandler OnRoutingCompleted;

        public IMADResult Solve(IMADParameter parameter)
        {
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
                    return SolveUnderfloorHeating(parameter);
                default:
                    throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.PARAMETER_INVALID,
                        $"Design domain {parameter.Options.DesignDomain} has no generation 1 engine.");
            }
        }

        private IMADResult SolveRadiatorConnections(IDesignParameterProvider parameterProvider, IMADParameter parameter)
        {
            RadiatorConnectionsRouteParameters legacyParameter;
            try
            {
                Services.Logger.LogMessage(MessageCode.PARAMETER_CONVERSION);
                legacyParameter = parameter.ToLegacyRadiator();
                ApplyCustomValues(parameterProvider, parameter, legacyParameter);
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.RAD_PARAMETER_CONVERSION_FAILED, e);
            }
            OnParameterConversionCompleted?.Invoke(this, new OnParameterConversionCompleted(parameter, legacyParameter));

            RadiatorConnectionsRouteResults legacyResult;
            try
            {
                Services.Logger.LogMessage(MessageCode.ROUTING_START);
                legacyResult = _radiatorRouter.FindRoutes(legacyParameter);
                Services.Logger.LogMessage(MessageCode.ROUTING_END);
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.RAD_ROUTING_FAILED, e);
            }

            var args = new OnRoutingCompletedArgs(legacyParameter, CreateMeta(parameter), legacyResult);
            OnRoutingCompleted?.Invoke(this, args);

            try
            {
                Services.Logger.LogMessage(MessageCode.RESULT_CONVERSION);
                return ((RadiatorConnectionsRouteResults)args.Result).ToMAD(parameter);
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.RAD_RESULT_CONVERSION_FAILED, e);
            }
        }

        private IMADResult SolveUnderfloorHeating(IMADParameter parameter)
        {
            BranchAndBoundRouteParameters legacyParameter;
            try
            {
                Services.Logger.LogMessage(MessageCode.PARAMETER_CONVERSION);
                legacyParameter = parameter.ToLegacyUFH();
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UFH_PARAMETER_CONVERSION_FAILED, e);
            }
            OnParameterConversionCompleted?.Invoke(this, new OnParameterConversionCompleted(parameter, legacyParameter));

            BranchAndBoundRouterResult legacyResult;
            try
            {
                Services.Logger.LogMessage(MessageCode.ROUTING_START);
                legacyResult = _underfloorHeatingRouter.Route(legacyParameter);
                Services.Logger.LogMessage(MessageCode.ROUTING_END);
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UFH_ROUTING_FAILED, e);
            }

            var args = new OnRoutingCompletedArgs(legacyParameter, CreateMeta(parameter), legacyResult);
            OnRoutingCompleted?.Invoke(this, args);

            try
            {
                Services.Logger.LogMessage(MessageCode.RESULT_CONVERSION);
                return ((BranchAndBoundRouterResult)args.Result).ToMAD();
            }
            catch (Exception e)
            {
                throw Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UFH_RESULT_CONVERSION_FAILED, e);
            }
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
            var optionValues = provider.CustomOptionValueProvider;
            if (optionValues != null)
            {
                foreach (OverridableDoubleOption option in Enum.GetValues(typeof(OverridableDoubleOption)))
                {
                    if (legacyParameter.Options.IsOverridableOptionSupported(option))
                    {
                        var current = legacyParameter.Options.GetOverridableOptionValue(option);
                        legacyParameter.Options.SetOverridableOptionValue(option, optionValues.GetValue(option, current));
                    }
                }
            }

            var roomCosts = provider.CustomRoomCostProvider;
            if (roomCosts != null)
            {
                foreach (var room in parameter.Space.Rooms)
                {
                    var legacyRoom = legacyParameter.Space.Rooms.FirstOrDefault(r => r.Id == room.Id);
                    if (legacyRoom != null)
                    {
                        legacyRoom.Cost = roomCosts.GetCostFor(room, legacyRoom.Cost);
                    }
                }
            }
        }
    }
}

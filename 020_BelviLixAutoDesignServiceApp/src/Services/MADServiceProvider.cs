/*
 * Serves gRPC handshake and method-invoke requests. Each handler fills args.Reply instead of
 * returning a value, and moves the application state between BUSY, ERROR and IDLE around the work.
 * That state lives in the status service, so other components see it. The handshake records the
 * caller's design application and its platform in the runtime service and answers with the session
 * GUID, the echoed token and the service version. Method invocation parses the method name,
 * dispatches to status, routing, error forwarding or exit, and turns any exception into an error
 * reply. Exit requests reach static event subscribers shared by all instances.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Models.Events;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Models.Events;
using SyveRia.Viewer;
using System;

namespace BelviLix.AutoDesign.ServiceApp.Services
{
    internal class MADServiceProvider : IMADServiceProvider
    {
        public MADServiceProvider(IAppServices services)
        {
            this.Services = services;
        }

        private IAppServices Services { get; }
        /// <summary>
        /// Every read and write goes straight to the status service, and nothing is cached here.
        /// </summary>
        private MADAppState State
        {
            get => this.Services.GetStatusService().AppState;
            set => this.Services.GetStatusService().AppState = value;
        }
        private Version Version => this.Services.GetModuleInfo().Version;
        /// <summary>
        /// The "D" format gives 32 hex digits in hyphen-separated groups.
        /// </summary>
        private string SessionGUID => this.Services.Runtime.SessionGuid.ToString("D");

        public void HandshakeHandler(MADGRPCHandshakeArgs args)
        {
            try
            {
                // The finally block always sets IDLE, so an ERROR set in the catch lasts only
                // until the call returns.
                State = MADAppState.BUSY;
                var appInfo = new ApplicationInfo(AppType.AutomaticDesign, AppType.AutomaticDesign.ToTittle(), args.Payload.MADAPI.Version);
                // Enum.Parse is case-sensitive and throws for an unknown name. The catch below
                // turns that into a failed handshake reply.
                var designType = (AppType)Enum.Parse(typeof(AppType), args.Payload.DesignApp.AppId);
                var designInfo = new ApplicationInfo(designType, args.Payload.DesignApp.Title, args.Payload.DesignApp.Version);
                var platformType = designType.GetPlatformType();
                // The platform is recorded with version 0.0.0.
                var platformInfo = new ApplicationInfo(platformType, platformType.ToTittle(), new Version(0, 0, 0));
                RuntimeService.UpdateAppInfos(appInfo, designInfo, platformInfo);

                args.Reply = new HandshakeReplyData
                {
                    Success = true,
                    StatusCode = MADResultCode.SUCCESSFUL.ToString("G"),
                    FriendlyMessage = Services.Resources.GetTextResource(MessageCode.GRPC_HANDSHAKE_OK, true),
                    DeveloperMessage = Services.Resources.GetTextResource(MessageCode.GRPC_HANDSHAKE_OK, false),
                    ErrorCode = string.Empty,
                    SessionGUID = SessionGUID,
                    Token = args.Token,
                    ServiceVersion = this.Version,
                };
            }
            catch (Exception exception)
            {
                State = MADAppState.ERROR;
                var serviceException = exception as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UNSPECIFIED_ERROR, exception);
                this.Services.ErrorHandler.HandleException(serviceException);
                args.Reply = new HandshakeReplyData
                {
                    Success = false,
                    StatusCode = MADResultCode.ERROR.ToString("G"),
                    ErrorCode = serviceException.ErrorCode,
                    FriendlyMessage = serviceException.FriendlyMessage,
                    DeveloperMessage = serviceException.DeveloperMessage,
                    SessionGUID = SessionGUID,
                    Token = args.Token,
                    ServiceVersion = this.Version,
                };
            }
            finally
            {
                State = MADAppState.IDLE;
            }
        }

        public void MethodInvokeHandler(MADGRPCMethodInvokeArgs args)
        {
            // This is the state the finally block restores. The IDLE default covers routing and
            // exit, while Status and HandleError copy the current state so it stays unchanged.
            var nextState = MADAppState.IDLE;
            try
            {
                // A numeric string such as "99" also parses, even when it names no member, and
                // then reaches the default branch.
                if (!Enum.TryParse(args.Method, out MADMethod method))
                {
                    State = MADAppState.ERROR;
                    var error = this.Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.GRPC_UNKNOWN_METHOD, "Unknown method '" + (args?.Method) + "' invoked.", null);
                    this.Services.ErrorHandler.HandleException(error);
                    args.Reply = new MethodInvokeReplyData
                    {
                        Success = false,
                        StatusCode = MADResultCode.ERROR.ToString("G"),
                        FriendlyMessage = error.FriendlyMessage,
                        DeveloperMessage = error.DeveloperMessage,
                        ErrorCode = error.ErrorCode,
                        JSON = "{}",
                    };
                    // Returning still runs the finally block, which resets this ERROR to IDLE
                    // because nextState is still IDLE.
                    return;
                }

                switch (method)
                {
                    case MADMethod.Status:
                        this.Services.Logger.LogMessage(MessageCode.SERVICE_STATUS, "Current status: " + State.ToString("G"));
                        nextState = State;
                        args.Reply = CreateStatusReply();
                        break;
                    case MADMethod.RouteRadiatorConnections:
                    case MADMethod.RouteUnderfloorHeating:
                        // RouteInvokeHandler builds the reply itself, and the finally block moves
                        // BUSY back to IDLE.
                        State = MADAppState.BUSY;
                        RouteInvokeHandler(args);
                        break;
                    case MADMethod.HandleError:
                        // Error data sent by the client goes to the local error handler. The state
                        // is left as it was.
                        var data = SerializationUtils.DeserializeFromJSONUsingDataContracts<MADExceptionData>(args.JSON);
                        this.Services.ErrorHandler.HandleException(data);
                        nextState = State;
                        args.Reply = CreateHandleErrorReply();
                        break;
                    case MADMethod.Exit:
                        // Subscribers run synchronously before the reply is built, so the reply is
                        // only set once they return.
                        InvokeOnExitRequested(new ExitRequestedEventArgs());
                        args.Reply = CreateExitReply();
                        break;
                    case MADMethod.None:
                    default:
                        // None and any undefined value give an ERROR reply. The finally block then
                        // restores IDLE.
                        State = MADAppState.ERROR;
                        NotSupportedMethodInvokeHandler(args);
                        break;
                }
            }
            catch (Exception exception)
            {
                State = MADAppState.ERROR;
                var serviceException = exception as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UNSPECIFIED_ERROR, exception);
                this.Services.ErrorHandler.HandleException(serviceException);
                args.Reply = new MethodInvokeReplyData
                {
                    Success = false,
                    StatusCode = MADResultCode.ERROR.ToString("G"),
                    FriendlyMessage = serviceException.FriendlyMessage,
                    DeveloperMessage = serviceException.DeveloperMessage,
                    ErrorCode = serviceException.ErrorCode,
                    JSON = "{}",
                };
            }
            finally
            {
                // NONE is never overwritten. Example: routing throws, the catch sets ERROR,
                // nextState is IDLE, so State ends as IDLE.
                if (State != nextState && State != MADAppState.NONE)
                    State = nextState;
            }
        }

        private void RouteInvokeHandler(MADGRPCMethodInvokeArgs args)
        {
            var router = this.Services.Container.Resolve<IAutomaticDesignRouter>() as AutomaticDesignRouter;
            var parameter = GetParameter(args);
            // Only when a viewer mode is requested is the viewer attached to the router's legacy
            // routing service, before routing starts.
            if (parameter.Options.ViewerMode != ViewerMode.None)
            {
                Services.Logger.LogMessage(MessageCode.ROUTING_VIEWER_ENABLED, "Viewer enabled for the routing result.");
                new ViewerInvoker().Initialize(router.LegacyRoutingService);
            }
            var result = router.RunRouting(parameter);
            // A null result gives Success false with an empty JSON string rather than "{}".
            // StatusCode here carries the IDLE state name, not a result code.
            bool success = result != null;
            var message = success ? MessageCode.ROUTING_SUCCESS_RESULT_RETRIEVED : MessageCode.ROUTING_COULDNT_NOT_RETRIEVED_RESULT;
            var jsonResult = success ? SerializationUtils.SerializeToJSONUsingDataContracts(result) : string.Empty;
            args.Reply = new MethodInvokeReplyData
            {
                Success = success,
                StatusCode = MADAppState.IDLE.ToString("G"),
                FriendlyMessage = Services.Resources.GetTextResource(message, true),
                DeveloperMessage = Services.Resources.GetTextResource(message, false),
                ErrorCode = string.Empty,
                JSON = jsonResult,
            };
        }

        private MADParameter GetParameter(MADGRPCMethodInvokeArgs args)
        {
            var parameter = SerializationUtils.DeserializeFromJSONUsingDataContracts<MADParameter>(args.JSON);
            // ??= creates metadata when the request has none, so the token and request time can
            // always be stored.
            parameter.MetaData ??= new ParameterMetaData();
            parameter.MetaData.Token = args.Token;
            parameter.MetaData.RequestTime = args.Timestamp;
            return parameter;
        }

        private void NotSupportedMethodInvokeHandler(MADGRPCMethodInvokeArgs args)
        {
            var exception = this.Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.GRPC_METHOD_NOT_SUPPORTED, "Method '" + (args?.Method) + "' is not supported.", null);
            this.Services.ErrorHandler.HandleException(exception);
            args.Reply = new MethodInvokeReplyData
            {
                Success = false,
                StatusCode = MADResultCode.ERROR.ToString("G"),
                FriendlyMessage = exception.FriendlyMessage,
                DeveloperMessage = exception.DeveloperMessage,
                ErrorCode = exception.ErrorCode,
                JSON = "{}",
            };
        }

        /// <summary>
        /// StatusCode carries the name of the current application state. The exit and
        /// error-handling replies below are built the same way.
        /// </summary>
        private MethodInvokeReplyData CreateStatusReply()
        {
            return new MethodInvokeReplyData
            {
                Success = true,
                StatusCode = State.ToString("G"),
                FriendlyMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, true),
                DeveloperMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, false),
                ErrorCode = string.Empty,
                JSON = "{}",
            };
        }

        private MethodInvokeReplyData CreateExitReply()
        {
            return new MethodInvokeReplyData
            {
                Success = true,
                StatusCode = State.ToString("G"),
                FriendlyMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, true),
                DeveloperMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, false),
                ErrorCode = string.Empty,
                JSON = "{}",
            };
        }

        private MethodInvokeReplyData CreateHandleErrorReply()
        {
            return new MethodInvokeReplyData
            {
                Success = true,
                StatusCode = State.ToString("G"),
                FriendlyMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, true),
                DeveloperMessage = Services.Resources.GetTextResource(MessageCode.GRPC_OPERATION_SUCCESSFUL, false),
                ErrorCode = string.Empty,
                JSON = "{}",
            };
        }

        private void InvokeOnExitRequested(ExitRequestedEventArgs args)
        {
            // Subscribers are called one at a time in order. An exception from one skips the rest
            // and reaches the catch in MethodInvokeHandler.
            if (_OnExitRequested != null)
            {
                foreach (var handler in _OnExitRequested.GetInvocationList())
                {
                    ((ExitRequestedHandler)handler).Invoke(this, args);
                }
            }
        }

        /// <summary>
        /// Because the event is static, a subscription is shared by every instance and stays until
        /// removed. An Exit request on any instance reaches every subscriber.
        /// </summary>
        private static event ExitRequestedHandler _OnExitRequested;
        public static event ExitRequestedHandler OnExitRequested
        {
            add
            {
                _OnExitRequested += value;
            }
            remove
            {
                _OnExitRequested -= value;
            }
        }
    }
}

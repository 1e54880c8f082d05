using Google.Protobuf.Reflection;
using Grpc.Core;
using Grpc.Reflection;
using Grpc.Reflection.V1Alpha;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Factories.Internal;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.GRPC.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using BelviLix.AutoDesign.GRPC.Utils;
using System;
using System.Linq;
using ErrorLevel = BelviLix.AutoDesign.Common.Enums.ErrorLevel;

namespace BelviLix.AutoDesign.GRPC
{
    /// <summary>
    /// An <see cref="IMADServer"/> implementation.
    /// </summary>
    public class MADServer : IMADServer
    {
        #region Fields

        /// <summary>
        /// Null until a start attempt assigns it. StartGRPC treats non-null as already launched,
        /// and it resets this to null after a start that throws.
        /// </summary>
        private Server _gRPCServer;
        private readonly IAppServices _appService;
        private readonly MADService _madService;
        private readonly ILogger _logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets a new <see cref="MADServer"/> instance.
        /// </summary>
        /// <param name="appService"></param>
        /// <param name="madService"></param>
        /// <param name="logger"></param>
        public MADServer(IAppServices appService, IMADService madService, ILogger logger)
        {
            _appService = appService;
            // The cast ties this server to the concrete MADService, which derives from the
            // generated service base that BindService takes. Any other IMADService implementation
            // fails here with InvalidCastException.
            _madService = (MADService)madService;
            _logger = logger;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        public IMADService MADService => _madService;

        /// <inheritdoc/>
        public string ServerFullAddress
        {
            get
            {
                var port = ServerPort;
                var address = ServerHostAddress;
                if (port.HasValue && !string.IsNullOrEmpty(address))
                {
                    return $"{address}:{port}";
                }
                return string.Empty;
            }
        }

        /// <inheritdoc/>
        public string ServerHostAddress => _gRPCServer?.Ports?.FirstOrDefault()?.Host;
        /// <inheritdoc/>
        public int? ServerPort => _gRPCServer?.Ports?.FirstOrDefault()?.Port;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public bool StartGRPC()
        {
            //check if gRPC Server is running
            if (_gRPCServer != null)
            {
                // Thrown outside the try below, so a second call reaches the caller instead of the
                // error handler.
                throw _appService.ExceptionFactory.Create(
                    ErrorLevel.Fatal,
                    ErrorCode.GRPC_SERVER_ALREADY_LAUNCHED);
            }

            _logger.LogMessage(MessageCode.GRPC_INITIALIZATION, "Initializing GRPC services...");

            //start the GRPC
            try
            {
                return StartGrpcServer(20);
            }
            catch (Exception ex)
            {
                // Existing MADExceptions keep their own code. Anything else is wrapped as a fatal
                // launch failure before it is reported.
                var exception = ex as MADException ?? 
                    _appService.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_SERVER_LAUNCH_FAILED, ex);
                _appService.ErrorHandler.HandleException(exception);
            }
            _gRPCServer = null;
            return false;
        }

        private bool StartGrpcServer(uint retryCount = 20)
        {
            // After an I/O failure the candidate port is advanced by this step before the next
            // attempt.
            int failStep = 500;
            // Passed as the second argument on the first attempt. Later attempts pass the failed
            // port plus failStep.
            int testPort = -1;

            // Describes both the MAD service and the reflection service so clients can discover
            // the API. It is built once and reused across retries.
            var reflection = new ReflectionServiceImpl(MADGRPCService.Descriptor, ServerReflection.Descriptor);

            for (int i = 0; i < retryCount; ++i)
            {
                try
                {
                    // If no free port is obtained, the start gives up at once without using the
                    // remaining retries.
                    if (NetworkUtils.TryGetFreePort(out testPort, testPort) == false)
                    {
                        _logger.LogMessage(MessageCode.GRPC_INITIALIZATION, "Failed to get free port!");
                        return false;
                    }

                    // Each attempt builds a new Server bound only to the loopback address with
                    // insecure credentials, hosting the MAD service and the reflection service.
                    _gRPCServer = new Server
                    {
                        Services =
                        {
                            MADGRPCService.BindService(_madService),
                            ServerReflection.BindService(reflection),
                        },
                        Ports = { new ServerPort("127.0.0.1", testPort, ServerCredentials.Insecure) },
                    };
                    _logger.LogMessage(MessageCode.GRPC_START, "Starting the GRPC server...");
                    _gRPCServer.Start();
                    _logger.LogMessage(MessageCode.GRPC_READY, "GRPC startup initialization done.");

                    return true;
                }
                catch (System.IO.IOException)
                {
                    // Only IOException triggers a retry. For example, if port 50051 fails, the
                    // next call passes 50551. Other exceptions propagate to StartGRPC.
                    _logger.LogMessage(MessageCode.GRPC_INITIALIZATION, $"Failed to use free port ({testPort})");
                    testPort += failStep;
                    continue;
                }
            }

            // Reached after retryCount I/O failures, which is twenty attempts with the default.
            return false;
        }

        #endregion
    }
}

using Google.Protobuf.Collections;
using Grpc.Core;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Factories.Internal;
using BelviLix.AutoDesign.GRPC.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.GRPC
{
    public partial class MADService
    {
        #region Properties

        /// <summary>
        /// Gets the application services.
        /// </summary>
        private IAppServices Services { get; }
        /// <summary>
        /// Gets the module network info.
        /// </summary>
        private IModuleInfo ModuleInfo => Services.GetModuleInfo();

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILogger Logger => Services.Logger;

        /// <summary>
        /// Gets the adapter service factory.
        /// </summary>
        private AdapterServiceFactory AdapterFactory { get; }
        /// <summary>
        /// Gets or sets the authentication service.
        /// </summary>
        private IAuthService Auth { get; set; }

        /// <summary>
        /// Gets the list of handshake error codes which are returned to the client.
        /// </summary>
        private static List<string> ValidHandshakeErrorCodes { get; } =
            new List<ErrorCode>
            {
                ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
                ErrorCode.GRPC_HANDSHAKE_REJECTED,
                ErrorCode.GRPC_HANDSHAKE_FAILED,
            }.ConvertAll(code => code.ToString("G"));

        /// <summary>
        /// Gets the list of method invocation error codes which are returned to the client.
        /// </summary>
        private static List<string> ValidMethodInvokeErrorCodes { get; } =
            new List<ErrorCode>
            {
                ErrorCode.GRPC_REQUEST_INVALID,
                ErrorCode.GRPC_REQUEST_NOT_SUPPORTED,
                ErrorCode.GRPC_REQUEST_REJECTED,
                ErrorCode.GRPC_REQUEST_FAILED,
                ErrorCode.GRPC_REPLY_NO_DATA,
            }.ConvertAll(code => code.ToString("G"));

        #endregion
    }
}

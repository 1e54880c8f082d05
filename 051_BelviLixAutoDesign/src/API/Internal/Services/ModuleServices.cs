/*
 * Binds the API module's error codes to display texts and developer messages. The base constructor
 * first copies the shared services out of IAppServices, and then this constructor registers into
 * the Resources service it received. Each error code gets one text from the API Resources class,
 * and a subset of codes also gets a fixed English developer message. Every registration passes a
 * lambda, so a resource text is read only when the resource service invokes it, not when the
 * object is constructed.
 */
using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.API.Internal.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using ResourcesAPI = BelviLix.AutoDesign.API.Resources;

namespace BelviLix.AutoDesign.API.Internal.Services
{
    internal class ModuleServices : ModuleServicesBase, IModuleServices
    {
        public ModuleServices(IAppServices appServices, IModuleInfo info, IMADErrorCodeFactory errorCodeFactory)
            : base(appServices, info, errorCodeFactory)
        {
            // Runs after the base constructor has assigned Resources, which every registration
            // below depends on.
            this.InitResourceService();
        }

        private void InitResourceService()
        {
            // Fifteen codes get a display text here, from GENERIC_INFO through
            // SERVICE_SESSION_DECEASED. Each lambda looks its text up at the moment it is called.
            this.Resources.Register(ErrorCode.GENERIC_INFO,
                () => ResourcesAPI.Resources.InfoDefault);

            this.Resources.Register(ErrorCode.UNSPECIFIED_WARNING,
                () => ResourcesAPI.Resources.WarningDefault);

            this.Resources.Register(ErrorCode.UNSPECIFIED_ERROR,
                () => ResourcesAPI.Resources.ErrorDefault);

            this.Resources.Register(ErrorCode.UNSPECIFIED_FATAL_ERROR,
                () => ResourcesAPI.Resources.FatalErrorDefault);

            this.Resources.Register(ErrorCode.PARAMETER_MISSING,
                () => ResourcesAPI.Resources.ErrorParameterMissing);

            this.Resources.Register(ErrorCode.PARAMETER_DESERIALIZATION_FAILED,
                () => ResourcesAPI.Resources.ErrorParameterDeserializationFailed);

            this.Resources.Register(ErrorCode.PARAMETER_VALIDATION_FAILED,
                () => ResourcesAPI.Resources.ErrorParameterValidationFailed);

            this.Resources.Register(ErrorCode.PARAMETER_INVALID,
                () => ResourcesAPI.Resources.ErrorParameterInvalid);

            this.Resources.Register(ErrorCode.OPERATION_FAILED,
                () => ResourcesAPI.Resources.ErrorOperationFailed);

            this.Resources.Register(ErrorCode.RESULT_SERIALIZATION_FAILED,
                () => ResourcesAPI.Resources.ErrorResultSerializationFailed);

            this.Resources.Register(ErrorCode.SERVICE_LAUNCH_FAILED,
                () => ResourcesAPI.Resources.ErrorServiceLaunchFailed);

            this.Resources.Register(ErrorCode.CLIENT_SERVER_HANDSHAKE_FAILED,
                () => ResourcesAPI.Resources.ErrorClientServerHandshakeFailed);

            this.Resources.Register(ErrorCode.SERVICE_SESSION_INVALID,
                () => ResourcesAPI.Resources.Errorservicesessioninvalid);

            // Shares the text of UNSPECIFIED_FATAL_ERROR, so the two codes differ only in the
            // developer message registered further down.
            this.Resources.Register(ErrorCode.FATAL_ERROR_IN_API_LOGIC,
                () => ResourcesAPI.Resources.FatalErrorDefault);

            this.Resources.Register(ErrorCode.SERVICE_SESSION_DECEASED,
                () => ResourcesAPI.Resources.ServiceSessionDeceased);

            // Nine of the fifteen codes get a developer message. GENERIC_INFO, the three
            // unspecified warning, error and fatal codes, CLIENT_SERVER_HANDSHAKE_FAILED and
            // SERVICE_SESSION_INVALID get only a display text. These strings are fixed literals
            // and are not taken from resources.
            this.Resources.RegisterDeveloperMessage(ErrorCode.PARAMETER_MISSING,
                () => "No parameter (JSON) was given for the operation.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.PARAMETER_DESERIALIZATION_FAILED,
                () => "Parameter JSON deserialization has failed. There might be issues in the JSON.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.PARAMETER_VALIDATION_FAILED,
                () => "Parameter validation check itself has failed unexpectedly.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.PARAMETER_INVALID,
                () => "Parameter was invalid according to the validators. Please check the validation errors for more information.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.OPERATION_FAILED,
                () => "Automatic design operation has failed unexpectedly.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.SERVICE_LAUNCH_FAILED,
                () => "MAD ServiceApp.exe launch has failed unexpectedly.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.RESULT_SERIALIZATION_FAILED,
                () => "Result serialization to JSON has failed unexpectedly.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.FATAL_ERROR_IN_API_LOGIC,
                () => "A fatal error has occurred which is most likely due a bug in the MAD API.");

            this.Resources.RegisterDeveloperMessage(ErrorCode.SERVICE_SESSION_DECEASED,
                () => "Routing service has jammed / deceased thus not responding anymore.");
        }
    }
}

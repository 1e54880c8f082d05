/*
 * Adds ErrorCode-based overloads to IMADExceptionFactory that funnel into one another. The short
 * forms pass a null custom message to the custom-message overload. That overload fetches the
 * code's localized friendly text and unlocalized developer text from resources. The last overload
 * then turns the ErrorCode into a module-prefixed error code and calls the factory's own Create.
 */
using System;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ServiceApp.Module;

namespace BelviLix.AutoDesign.ServiceApp.Extensions.Internal
{
    internal static class MADExceptionFactoryInternalExtensions
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

        private static Lazy<IAppServices> _Services { get; } = new(() => DIContainer.Instance.Resolve<IAppServices>());

        private static IAppServices Services => _Services.Value;

        /// <summary>
        /// The null argument goes to the Exception overload, which fits without a default
        /// argument, so the call is not ambiguous with the string overload.
        /// </summary>
        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code) => factory.Create(level, code, null);

        /// <summary>
        /// The null lands on customDeveloperMessage, because innerException cannot match the string
        /// parameters of the five-argument overload.
        /// </summary>
        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, Exception innerException) => factory.Create(level, code, null, innerException);

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string customDeveloperMessage, Exception innerException = null)
        {
            var friendlyMessage = Services.Resources.GetTextResource(code, true);
            var developerMessage = Services.Resources.GetTextResource(code, false);
            // Example: developer text "X" with a custom message "Y" gives "X Y"; a null or empty
            // custom message leaves just "X".
            var combinedDeveloperMessage = string.IsNullOrEmpty(customDeveloperMessage) ? developerMessage : $"{developerMessage} {customDeveloperMessage}";
            // The ErrorCode here is this module's enum, so the call resolves to the overload below
            // and not to the interface method.
            return factory.Create(level, code, friendlyMessage, combinedDeveloperMessage, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string friendlyMessage, string developerMessage, Exception innerException = null)
        {
            // For example, Error with GRPC_INIT_FAILED builds its code from Error, "SAPP" and
            // "GRPC_INIT_FAILED".
            var errorCode = Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G"));
            return factory.Create(level, errorCode, friendlyMessage, developerMessage, innerException);
        }
    }
}

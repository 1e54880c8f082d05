/*
 * Builds module exceptions from an internal error code through a chain of overloads, each filling
 * in text and passing on to the next. The innerException overload looks up a developer message,
 * the custom-message overload combines it with the localized friendly text and the generic text,
 * and the last overload turns the enum into a module-scoped error code before calling the
 * underlying factory. Services are resolved from the DI container on first use, so IAppServices
 * must be registered by then.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using BelviLix.AutoDesign.Feedback.Module;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    internal static class MADExceptionFactoryInternalExtensions
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

        private static Lazy<IAppServices> _Services { get; } = new(() => DIContainer.Instance.Resolve<IAppServices>());

        private static IAppServices Services => _Services.Value;

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level,
            ErrorCode code)
        {
            // Naming the argument keeps the null from matching a string message parameter.
            return factory.Create(level, code, innerException: null);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level,
            ErrorCode code,
            Exception innerException)
        {
            var customMessage = Services.Resources.GetDeveloperMessage(code);

            // use inner exception message if there is no message set
            if (!string.IsNullOrEmpty(customMessage) && customMessage.IsDefaultTextResource())
            {
                // The placeholder text returned for a missing key counts as no message, so the
                // next overload falls back to the generic text alone.
                customMessage = null;
            }

            return factory.Create(level, code, customMessage, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level,
            ErrorCode code,
            string customDeveloperMessage,
            Exception innerException = null)
        {
            // The friendly text is the localized resource, while the generic developer text is the
            // non-localized resource for the same code.
            var friendlyMessage = Services.Resources.GetTextResource(code);
            var genericErrorMessage = Services.Resources.GetTextResource(code, false);

            // E.g. a generic text of "Send failed." and a custom text of "Timeout" give "Send
            // failed. Timeout"; a null or empty custom text leaves the generic text alone.
            var developerMessage = string.IsNullOrEmpty(customDeveloperMessage) ?
                genericErrorMessage :
                $"{genericErrorMessage} {customDeveloperMessage}";

            return factory.Create(level, code, friendlyMessage, developerMessage, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level,
            ErrorCode code,
            string friendlyMessage,
            string developerMessage,
            Exception innerException = null)
        {
            // The enum name in G format forms the code, e.g. FEEDBACK_SEND_FAILED for the FEED
            // module.
            var errorCode = Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G"));
            return factory.Create(level, errorCode, friendlyMessage, developerMessage, innerException);
        }
    }
}

/*
 * Wraps the common logger so each entry from this module carries an error code built from the
 * level, the module abbreviation and an enum name. The services are resolved from the DI container
 * on the first log call, so IAppServices must be registered before any logging happens. The
 * message-code overloads always log at Info, the plain-string overload takes a level and uses its
 * default error code, and the exception overloads pass level and code through unchanged.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using BelviLix.AutoDesign.Feedback.Module;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    internal static class LoggerInternalExtensions
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

        /// <summary>
        /// Resolved once and cached; later changes to the container are not seen here.
        /// </summary>
        private static Lazy<IAppServices> _Services { get; } = new(() => DIContainer.Instance.Resolve<IAppServices>());

        private static IAppServices Services => _Services.Value;

        internal static void LogMessage(this ILogger logger,
            MessageCode code)
        {
            // The text comes from the message-code resource lookup, which tries the module-scoped
            // key and then the global one.
            logger.Log(ErrorLevel.Info,
                Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString("G")),
                Services.Resources.GetTextResource(code));
        }

        internal static void LogMessage(this ILogger logger,
            MessageCode code,
            string message)
        {
            logger.Log(ErrorLevel.Info,
                Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString("G")),
                message);
        }

        internal static void LogMessage(this ILogger logger,
            string message,
            ErrorLevel level = ErrorLevel.Info)
        {
            // E.g. a Warning with no code gets an error code built from UNSPECIFIED_WARNING.
            logger.Log(level,
                Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, level.GetDefaultErrorCode().ToString("G")),
                message);
        }

        internal static void LogException(this ILogger logger,
            ErrorLevel level,
            ErrorCode code,
            Exception innerException = null)
        {
            // The logged text is the non-localized developer message for the code.
            logger.LogException(
                level,
                Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G")),
                Services.Resources.GetDeveloperMessage(code, false),
                innerException);
        }

        internal static void LogException(this ILogger logger,
            ErrorLevel level,
            ErrorCode code,
            string message,
            Exception innerException = null)
        {
            logger.LogException(
                level,
                Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G")),
                message,
                innerException);
        }
    }
}

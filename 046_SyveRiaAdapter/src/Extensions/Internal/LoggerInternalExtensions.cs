/*
 * Adds ILogger shortcuts that log a message or exception under an error code built from the level,
 * the module abbreviation and a code's enum name. The text is either looked up through the
 * resource extensions for that code or passed in by the caller. The app services are resolved from
 * the DI container on first use, so the container must be set up before any of these methods runs.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using SyveRia.Adapter.Enums.Internal;
using SyveRia.Adapter.Module;
using System;

namespace SyveRia.Adapter.Extensions.Internal
{
    internal static class LoggerInternalExtensions
    {
        /// <summary>
        /// Lazy defers resolution until the first log call, and its default thread-safe mode runs
        /// the resolving delegate only once.
        /// </summary>
        private static Lazy<IAppServices> _Services { get; } = new Lazy<IAppServices>(() => DIContainer.Instance.Resolve<IAppServices>());
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
        private static IAppServices Services => _Services.Value;

        internal static void LogMessage(this ILogger logger, MessageCode code)
        {
            // Logs at Info level, with text looked up by the message code: the module-specific key
            // first, then the unprefixed key.
            logger.Log(ErrorLevel.Info, Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString()), Services.Resources.GetTextResource(code));
        }

        internal static void LogMessage(this ILogger logger, MessageCode code, string message)
        {
            logger.Log(ErrorLevel.Info, Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString()), message);
        }

        internal static void LogMessage(this ILogger logger, string message, ErrorLevel level = ErrorLevel.Info)
        {
            // With no code given, the code name comes from the level's default, e.g. Warning
            // yields UNSPECIFIED_WARNING.
            logger.Log(level, Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, level.GetDefaultErrorCode().ToString()), message);
        }

        internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, Exception innerException = null)
        {
            // Uses the code's non-localized developer message (the -DEV key) as the exception
            // text.
            logger.LogException(level, Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString()), Services.Resources.GetDeveloperMessage(code, false), innerException);
        }

        internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, string message, Exception innerException = null)
        {
            logger.LogException(level, Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString()), message, innerException);
        }
    }
}

/*
 * Adds ILogger overloads that turn this module's MessageCode and ErrorCode values into log
 * entries. Each overload builds an error code from the level, the module abbreviation and the
 * code's name. The text comes either from the resource service or from the caller. The app
 * services are resolved from the DI container on first use and cached for the life of the process.
 */
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Enums;
using System;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ServiceApp.Module;

namespace BelviLix.AutoDesign.ServiceApp.Extensions.Internal
{
    /// <summary>
    /// Extension methods for <see cref="ILogger"/>
    /// </summary>
    internal static class LoggerInternalExtensions
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
        /// <summary>
        /// Resolution is deferred until the first log call, so IAppServices must be registered by
        /// then. Lazy also caches a failed resolution and rethrows it on every later call.
        /// </summary>
        private static Lazy<IAppServices> _Services { get; } = new(() => DIContainer.Instance.Resolve<IAppServices>());

        private static IAppServices Services => _Services.Value;

        /// <summary>
        /// Always logs at Info, with the code's resource text; the lookup tries the module-prefixed
        /// key first and falls back to the bare key.
        /// </summary>
        internal static void LogMessage(this ILogger logger, MessageCode code)
        {
            logger.Log(
                 ErrorLevel.Info,
                 Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString("G")),
                 Services.Resources.GetTextResource(code));
        }

        internal static void LogMessage(this ILogger logger, MessageCode code, String message)
        {
            logger.Log(
                 ErrorLevel.Info,
                 Services.ErrorCodeFactory.Create(ErrorLevel.Info, CurrentModuleAbbreviation, code.ToString("G")),
                 message);
        }

        /// <summary>
        /// The error code comes from the level's default, for example Warning gives
        /// UNSPECIFIED_WARNING. Any level outside the four mapped ones throws
        /// ArgumentOutOfRangeException before anything is logged.
        /// </summary>
        internal static void LogMessage(this ILogger logger, String message, ErrorLevel level = ErrorLevel.Info)
        {
            logger.Log(
                 level,
                 Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, level.GetDefaultErrorCode().ToString("G")),
                 message);
        }

        /// <summary>
        /// The logged message is the code's developer text, always fetched unlocalized.
        /// </summary>
        internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, Exception innerException = null)
        {
            logger.LogException(
                level,
                Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G")),
                Services.Resources.GetDeveloperMessage(code, false),
                innerException);
        }

        internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, string message, Exception innerException = null)
        {
            logger.LogException(
                level,
                Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G")),
                message,
                innerException);
        }

    }

}

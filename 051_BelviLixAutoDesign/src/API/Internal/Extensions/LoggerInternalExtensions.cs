/*
 * Logging shortcuts that turn an error level and an API error code into a full error code string,
 * through the app services' error code factory, before handing it to the logger. ModuleServices is
 * resolved from DIContainer when the class is first used, so IAppServices must already be
 * registered by then.
 */
using System;

using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class LoggerInternalExtensions
	{
		static IAppServices ModuleServices { get; } = DIContainer.Instance.Resolve<IAppServices>();
		
		internal static void LogMessage(this ILogger logger, string message, ErrorLevel level = ErrorLevel.Info)
		{
			// Uses the level's fallback code, e.g. Warning logs with UNSPECIFIED_WARNING.
			logger.Log(level, ModuleServices.ErrorCodeFactory.Create(level, EnumInternalExtensions.GetDefaultErrorCode(level)), message);
		}

		internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, string message, Exception innerException = null)
		{
			logger.LogException(level, ModuleServices.ErrorCodeFactory.Create(level, code), message, innerException);
		}
	}
}

using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using System;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
	/// <summary>
	/// Logging helpers that stamp every entry with this module's abbreviation and an error code
	/// built by the shared error code factory.
	/// </summary>
	internal static class LoggerInternalExtensions
	{
		/// <summary>
		/// Must match the prefix used by the resource and exception helpers, otherwise logged codes
		/// and resource keys stop lining up.
		/// </summary>
		private static string CurrentModuleAbbreviation { get; } = "COMM";

		/// <summary>
		/// Resolved lazily so the container is only consulted on first log call, not when the type
		/// is loaded; the first call must come after IAppServices is registered.
		/// </summary>
		private static readonly Lazy<IAppServices> _Services = new Lazy<IAppServices>(
			() => DIContainer.Instance.Resolve<IAppServices>());
		private static IAppServices Services => _Services.Value;

		/// <summary>
		/// Logs a <paramref name="code"/> of level <see cref="ErrorLevel.Info"/> which corresponds to a translatable module friendly message containing the <paramref name="code"/> separated by dash from a module abbreviation.
		/// </summary>
		internal static void LogMessage(this ILogger logger, MessageCode code)
		{
			// The code enum's name ("G" format) becomes the id, so renaming an enum member changes
			// both the logged code and the resource key looked up.
			logger.Log(
				level: ErrorLevel.Info,
				code: Services.ErrorCodeFactory.Create(
					level: ErrorLevel.Info,
					moduleAbbreviation: CurrentModuleAbbreviation,
					id: $"{code:G}"),
				message: Services.Resources.GetTextResource(messageCode: code));
		}

		/// <summary>
		/// Logs a <paramref name="code"/> of level <see cref="ErrorLevel.Info"/> and a <paramref name="message"/>.
		/// </summary>
		internal static void LogMessage(this ILogger logger, MessageCode code, string message)
		{
			logger.Log(
				level: ErrorLevel.Info,
				code: Services.ErrorCodeFactory.Create(
					level: ErrorLevel.Info,
					moduleAbbreviation: CurrentModuleAbbreviation,
					id: $"{code:G}"),
				message: message);
		}

		/// <summary>
		/// Logs a message of level <see cref="ErrorLevel.Info"/> by default. Alternatively it can be extended also for other <see cref="ErrorLevel"/> types. 
		/// </summary>
		/// <param name="message">A message to be logged</param>
		/// <param name="level">Becomes prefix of error code message</param>
		internal static void LogMessage(this ILogger logger, string message, ErrorLevel level = ErrorLevel.Info)
		{
			// No code is given, so the id comes from the default error code for the chosen level.
			logger.Log(
				level: level,
				code: Services.ErrorCodeFactory.Create(
					level: level,
					moduleAbbreviation: CurrentModuleAbbreviation,
					id: $"{EnumInternalExtensions.GetDefaultErrorCode(level):G}"),
				message: message);
		}

		/// <summary>
		/// Logs a <paramref name="code"/> and a <paramref name="level"/> which corresponds to a translatable module developer message containing the <paramref name="code"/> separated by dash from a module abbreviation.
		/// </summary>
		internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, Exception innerException = null)
		{
			// The developer message is always fetched unlocalized so logs stay in one language.
			logger.LogException(
				level: level,
				code: Services.ErrorCodeFactory.Create(
					level: level,
					moduleAbbreviation: CurrentModuleAbbreviation,
					id: $"{code:G}"),
				message: Services.Resources.GetDeveloperMessage(errorCode: code, localized: false),
				innerException: innerException);
		}

		/// <summary>
		/// Logs a <paramref name="code"/>, a <paramref name="level"/> with <paramref name="message"/> and optional <paramref name="innerException"/>.
		/// </summary>
		internal static void LogException(this ILogger logger, ErrorLevel level, ErrorCode code, string message, Exception innerException = null)
		{
			logger.LogException(
				level: level,
				code: Services.ErrorCodeFactory.Create(
					level: level,
					moduleAbbreviation: CurrentModuleAbbreviation,
					id: $"{code:G}"),
				message: message,
				innerException: innerException);
		}
	}
}

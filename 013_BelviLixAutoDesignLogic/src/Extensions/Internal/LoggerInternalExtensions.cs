/*
 * Adds logging calls keyed by the Logic module's codes. Each call builds a tag through the shared
 * error code factory from the level, the module abbreviation and the code's member name, then
 * passes that tag with a message to the logger. Services are resolved from the DI container on the
 * first log call, so IAppServices must be registered before then.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
	internal static class LoggerInternalExtensions
	{
		#region Private Properties and Getters
		/// <summary>
		/// Lazy, so the container is only asked on first use, and every later call shares that one
		/// instance.
		/// </summary>
		private static Lazy<IAppServices> _Services { get; } =
			new Lazy<IAppServices>(() => BelviLix.AutoDesign.Common.Services.DIContainer.Instance.Resolve<IAppServices>());

		private static string CurrentModuleAbbreviation => Logic.Module.StaticValues.CurrentModuleAbbreviation;
		private static IAppServices Services => _Services.Value;
		#endregion

		#region Internal Methods

		internal static void LogMessage(this ILogger logger,
			MessageCode code)
		{
			// The message is the localized text for the code, looked up with the module prefix
			// first and then without it.
			logger.Log(
				ErrorLevel.Info,
				Services.ErrorCodeFactory.Create(ErrorLevel.Info,
					CurrentModuleAbbreviation,
					code.ToString("G")),
				ResourceServiceInternalExtensions.GetTextResource(Services.Resources, code,
					true));
		}

		internal static void LogMessage(this ILogger logger,
			MessageCode code,
			string message)
		{
			logger.Log(
				ErrorLevel.Info,
				Services.ErrorCodeFactory.Create(ErrorLevel.Info,
					CurrentModuleAbbreviation,
					code.ToString("G")),
				message);
		}

		internal static void LogMessage(this ILogger logger,
			string message,
			ErrorLevel level = ErrorLevel.Info)
		{
			// With no code given, the tag falls back on the level, e.g. Warning gives
			// UNSPECIFIED_WARNING.
			logger.Log(
				level,
				Services.ErrorCodeFactory.Create(level,
					CurrentModuleAbbreviation,
					level.GetDefaultErrorCode().ToString("G")),
				message);
		}

		internal static void LogException(this ILogger logger,
			ErrorLevel level,
			ErrorCode code,
			Exception innerException = null)
		{
			// The message is the unlocalized developer text, read from the code's key with -DEV
			// appended.
			logger.LogException(
				level,
				Services.ErrorCodeFactory.Create(level,
					CurrentModuleAbbreviation,
					code.ToString("G")),
				ResourceServiceInternalExtensions.GetDeveloperMessage(Services.Resources, code,
					false),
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
				Services.ErrorCodeFactory.Create(level,
					CurrentModuleAbbreviation,
					code.ToString("G")),
				message,
				innerException);
		}

		#endregion
	}
}

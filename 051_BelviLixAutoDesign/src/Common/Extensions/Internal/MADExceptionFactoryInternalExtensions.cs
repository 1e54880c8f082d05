/*
 * Builds MADException instances from a level and an ErrorCode through a chain of
 * IMADExceptionFactory extension overloads, each filling in one missing argument and passing on to
 * the next. The shorter overloads supply a null inner exception and a null custom message. The
 * middle one looks up the localized friendly text and the non-localized developer text from the
 * resource service. The last one turns the enum into a module-scoped code string and calls the
 * factory itself.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using System;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
	/// <summary>
	/// Creates a <see cref="MADException"/> based on an <see cref="ErrorCode"/> and <see cref="ErrorLevel"/>.
	/// Optionally a custom developer message can be set as well as a custom inner exception.
	/// </summary>
	internal static class MADExceptionFactoryInternalExtensions
	{
		private static string CurrentModuleAbbreviation { get; } = "COMM";

		/// <summary>
		/// Lazy&lt;T&gt; in its default mode resolves the services once, even if the first calls
		/// happen at the same time, so DIContainer.Instance must be set up before the first Create.
		/// </summary>
		private static readonly Lazy<IAppServices> _Services = new Lazy<IAppServices>(
			() => DIContainer.Instance.Resolve<IAppServices>());
		private static IAppServices Services => _Services.Value;
		
		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code)
		{
			return factory.Create(level, code, innerException: null);
		}

		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, Exception innerException)
		{
			return factory.Create(level, code, customDeveloperMessage: null, innerException: innerException);
		}

		/// <summary>
		/// Both texts are looked up under the "COMM"-prefixed key first, falling back to the bare
		/// code name.
		/// </summary>
		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string customDeveloperMessage, Exception innerException = null)
		{
			var friendlyMessage = Services.Resources.GetTextResource(errorCode: code, localized: true);
			var developerMessage = Services.Resources.GetTextResource(errorCode: code, localized: false);
			// With developer text "D" and custom text "X" the result is "D X"; a null or empty
			// custom text leaves just "D".
			var message = string.IsNullOrEmpty(customDeveloperMessage) ? developerMessage : developerMessage + " " + customDeveloperMessage;

			return factory.Create(level, code, friendlyMessage, message, innerException);
		}

		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string friendlyMessage, string developerMessage, Exception innerException = null)
		{
			// The id is the enum member name produced by the "G" format, scoped by the "COMM"
			// abbreviation and the level.
			var errorCode = Services.ErrorCodeFactory.Create(
				level: level,
				moduleAbbreviation: CurrentModuleAbbreviation,
				id: $"{code:G}");

			return factory.Create(level, errorCode, friendlyMessage, developerMessage, innerException);
		}
	}
}

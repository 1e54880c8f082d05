/*
 * A chain of overloads for building MAD exceptions from API error codes, each filling in more of
 * the message before delegating to the next. Code only adds no inner exception. With an inner
 * exception, a developer message is looked up. With a custom developer message, the friendly and
 * developer texts are built from resources. The last overload turns the code into a full error
 * code string and calls the factory's own Create. Resources and the code factory come from
 * IAppServices, which is resolved once when the class is first used.
 */
using System;

using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.API.Internal.Exceptions;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class MADExceptionFactoryInternalExtensions
	{
		static IAppServices ModuleServices { get; } = DIContainer.Instance.Resolve<IAppServices>();
		
		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code)
		{
			// The named argument selects the Exception overload; a bare null would be ambiguous
			// with the overload taking a string developer message.
			return factory.Create(level, code, innerException: null);
		}

		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, Exception innerException)
		{
			string customDevMessage = ModuleServices.Resources.GetDeveloperMessage(code, true);
			// A lookup that returns the default text resource is dropped, so no placeholder text
			// is appended to the developer message.
			if (!string.IsNullOrEmpty(customDevMessage) && customDevMessage.IsDefaultTextResource())
			{
				customDevMessage = null;
			}

			return factory.Create(level, code, customDevMessage, innerException);
		}
		
		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string customDeveloperMessage, Exception innerException = null)
		{
			var friendlyMessage = ModuleServices.Resources.GetTextResource(code, false);

			// Same lookup as the friendly message, so both start from the same text.
			var textResourceFromCode = ModuleServices.Resources.GetTextResource(code, false);

			// A custom message is appended after a space, e.g. "Base" and "Extra" give "Base
			// Extra".
			string developerMessage = string.IsNullOrEmpty(customDeveloperMessage) ? textResourceFromCode : $"{textResourceFromCode} {customDeveloperMessage}";
			return factory.Create(level, code, friendlyMessage, developerMessage, innerException);
		}

		internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string friendlyMessage, string developerMessage, Exception innerException = null)
		{
			var fullErrorCode = ModuleServices.ErrorCodeFactory.Create(level, code);
			// The code is now a string, so this call binds to the factory's own Create rather than
			// to these extensions.
			return factory.Create(level, fullErrorCode, friendlyMessage, developerMessage, innerException);
		}
	}
}

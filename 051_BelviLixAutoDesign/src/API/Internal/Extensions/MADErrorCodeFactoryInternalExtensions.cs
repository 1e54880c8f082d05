/*
 * Adapts the common error code factory to API error codes by always passing the module
 * abbreviation API and the enum member's name.
 */
using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class MADErrorCodeFactoryInternalExtensions
	{
		static string CurrentModuleAbbreviation => "API";

		internal static string Create(this IMADErrorCodeFactory factory, ErrorLevel level, ErrorCode errorCode)
		{
            // The "G" format yields the member name, e.g. PARAMETER_INVALID; a value with no named
            // member formats as its number.
            return factory.Create(level, CurrentModuleAbbreviation, errorCode.ToString("G"));
		}
	}
}

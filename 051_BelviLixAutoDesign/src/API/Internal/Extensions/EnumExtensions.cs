/*
 * Gives each error level a generic fallback error code: Fatal, Error and Warning map to the
 * matching unspecified codes, and Info maps to generic info. Any other level throws
 * ArgumentOutOfRangeException.
 */
using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class EnumExtensions
	{
		internal static ErrorCode GetDefaultErrorCode(this ErrorLevel level)
		{
			switch(level)
			{
				case ErrorLevel.Fatal:
					return ErrorCode.UNSPECIFIED_FATAL_ERROR;
				case ErrorLevel.Error:
					return ErrorCode.UNSPECIFIED_ERROR;
				case ErrorLevel.Warning:
					return ErrorCode.UNSPECIFIED_WARNING;
				case ErrorLevel.Info:
					return ErrorCode.GENERIC_INFO;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(level), level, null);
			}
		}
	}
}

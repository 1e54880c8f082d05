/*
 * Same level-to-fallback-code mapping as EnumExtensions in the same namespace. Because both
 * extension methods share a signature, extension-call syntax would be ambiguous, so
 * LoggerInternalExtensions calls this class by name.
 */
using BelviLix.AutoDesign.API.Internal.Enum;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class EnumInternalExtensions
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

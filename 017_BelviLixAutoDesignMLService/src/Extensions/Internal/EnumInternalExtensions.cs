/*
 * Same level-to-code mapping as ToDefaultErrorCode, under an internal name: Fatal, Error, Warning
 * and Info each pick their unspecified code.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.ML.Service.Enum.Internal;

namespace BelviLix.AutoDesign.ML.Service.Extensions.Internal;

internal static class EnumInternalExtensions
{
	#region Internal

	internal static ErrorCode GetDefaultErrorCode(this ErrorLevel level)
	{
		switch (level)
		{
			case ErrorLevel.Fatal:
				return ErrorCode.UNSPECIFIED_FATAL_ERROR;
			case ErrorLevel.Error:
				return ErrorCode.UNSPECIFIED_ERROR;
			case ErrorLevel.Warning:
				return ErrorCode.UNSPECIFIED_WARNING;
			case ErrorLevel.Info:
				return ErrorCode.GENERIC_INFO;
			// Unlisted values throw ArgumentOutOfRangeException carrying the level.
			default:
				throw new ArgumentOutOfRangeException(nameof(level), level, null);
		}
	}

	#endregion
}

/*
 * Maps an error level to the Logic module's fallback error code, which logging uses when a message
 * has a level but no specific code.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Logic.Enums.Internal;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
	internal static class EnumInternalExtensions
	{
		#region Internal Methods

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
				default:
					// A level outside the four handled ones, such as an undefined cast value,
					// throws rather than getting a code.
					throw new ArgumentOutOfRangeException(nameof(level), level, null);
			}
		}

		#endregion
	}
}

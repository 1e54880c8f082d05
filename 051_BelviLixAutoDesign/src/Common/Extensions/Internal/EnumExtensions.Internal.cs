/*
 * Supplies a fallback error code for each error level: Fatal, Error and Warning map to their
 * unspecified codes, and Info maps to the generic info code.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
    internal static class EnumInternalExtensions
    {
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
                // Any level outside these four throws instead of returning a code.
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}

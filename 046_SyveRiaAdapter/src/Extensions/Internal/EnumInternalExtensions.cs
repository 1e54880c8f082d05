/*
 * Maps a severity level to the generic error code used when a log message carries no specific
 * code.
 */
using BelviLix.AutoDesign.Common.Enums;
using SyveRia.Adapter.Enums.Internal;
using System;

namespace SyveRia.Adapter.Extensions.Internal
{
    internal static class EnumInternalExtensions
    {
        internal static ErrorCode GetDefaultErrorCode(this ErrorLevel level)
        {
            // Each of the four known levels maps to one of codes 1 to 4. Any other value, such as
            // an undefined cast integer, throws ArgumentOutOfRangeException.
            return level switch
            {
                ErrorLevel.Fatal   => ErrorCode.UNSPECIFIED_FATAL_ERROR,
                ErrorLevel.Error        => ErrorCode.UNSPECIFIED_ERROR,
                ErrorLevel.Warning      => ErrorCode.UNSPECIFIED_WARNING,
                ErrorLevel.Info  => ErrorCode.GENERIC_INFO,
                _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
            };
        }
    }
}

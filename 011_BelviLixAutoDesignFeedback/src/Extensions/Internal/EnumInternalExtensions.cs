/*
 * Maps an error level to the fallback error code used when a log call gives only a level, e.g.
 * Warning gives UNSPECIFIED_WARNING.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    /// <summary>
    /// Any level other than Fatal, Error, Warning and Info throws ArgumentOutOfRangeException
    /// instead of falling back.
    /// </summary>
    internal static class EnumInternalExtensions
    {
        /// <summary>
        /// Returns default error code matching the given error level
        /// </summary>
        internal static ErrorCode GetDefaultErrorCode(this ErrorLevel level) => level switch
        {
            ErrorLevel.Fatal => ErrorCode.UNSPECIFIED_FATAL_ERROR,
            ErrorLevel.Error => ErrorCode.UNSPECIFIED_ERROR,
            ErrorLevel.Warning => ErrorCode.UNSPECIFIED_WARNING,
            ErrorLevel.Info => ErrorCode.GENERIC_INFO,
            _ => throw new ArgumentOutOfRangeException(nameof(level), level, null),
        };
    }
}

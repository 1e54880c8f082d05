using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using System;

namespace BelviLix.AutoDesign.ServiceApp.Extensions.Internal
{

    internal static class EnumInternalExtensions
    {
        /// <summary>
        /// Gets the default error code by error level.
        /// </summary>
        /// <param name="level">The error level.</param>
        /// <returns>Default error code for the level</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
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

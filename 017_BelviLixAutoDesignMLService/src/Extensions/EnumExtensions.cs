/*
 * Maps an ErrorLevel to the fallback ErrorCode of matching severity, for callers that hold only a
 * level.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.ML.Service.Enum.Internal;

namespace BelviLix.AutoDesign.ML.Service.Extensions;

internal static class EnumExtensions
{
    #region Public

    public static ErrorCode ToDefaultErrorCode(this ErrorLevel level)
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
                // Any level other than Fatal, Error, Warning or Info, such as an undefined cast
                // value, throws instead of picking a code.
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
        }
    }

    #endregion
}

/*
 * Error codes whose G-format names become resource keys for module messages.
 */
namespace BelviLix.AutoDesign.ML.Service.Enum.Internal;

internal enum ErrorCode
{
    NONE = 0,
    GENERIC_INFO = 1,
    UNSPECIFIED_WARNING = 2,
    UNSPECIFIED_ERROR = 3,
    UNSPECIFIED_FATAL_ERROR = 4,
    PYTHON_COMMAND_FAILED = 5,
}

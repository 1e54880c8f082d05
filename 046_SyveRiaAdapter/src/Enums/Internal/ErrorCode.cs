
/*
 * Lists the module's error codes. Their names become error-code identifiers and resource keys
 * through the logging, exception and resource extensions. Codes 1 to 4 are the generic fallbacks
 * chosen per severity level.
 */
namespace SyveRia.Adapter.Enums.Internal
{
    internal enum ErrorCode
    {
        NONE = 0,
        GENERIC_INFO = 1,
        UNSPECIFIED_WARNING = 2,
        UNSPECIFIED_ERROR = 3,
        UNSPECIFIED_FATAL_ERROR = 4,

        PARAMETER_MISSING = 5,
        PARAMETER_INVALID = 6,
        PARAMETER_CONVERSION_FAILED = 7,
        ROUTING_FAILED = 8,
        DISPLAY_UI_FAILED = 9,
        RESULT_CONVERSION_FAILED = 10,

        UFH_PARAMETER_CONVERSION_FAILED = 11,
        UFH_ROUTING_FAILED = 12,
        UFH_DISPLAY_UI_FAILED = 13,
        UFH_RESULT_CONVERSION_FAILED = 14,

        RAD_PARAMETER_CONVERSION_FAILED = 15,
        RAD_ROUTING_FAILED = 16,
        RAD_DISPLAY_UI_FAILED = 17,
        RAD_RESULT_CONVERSION_FAILED = 18
    }
}

namespace BelviLix.AutoDesign.Logic.Enums.Internal
{
    /// <summary>
    /// The Logic module's error codes. Member names, not values, form resource keys and error tags.
    /// </summary>
    internal enum ErrorCode
    {
        NONE = 0,

        GENERIC_INFO = 1,
        UNSPECIFIED_WARNING = 2,
        UNSPECIFIED_ERROR = 3,
        UNSPECIFIED_FATAL_ERROR = 4,

        PARAMETER_MISSING,
        PARAMETER_DESERIALIZATION_FAILED,
        LOCALIZATION_FAILED,
        PARAMETER_VALIDATION_FAILED,
        PARAMETER_INVALID,
        PARAMETER_PREPARATION_FAILED,
        OPERATION_FAILED,
        RESULT_PREPARATION_FAILED,
        RESULT_VALIDATION_FAILED,
        VALIDATION_ERROR_UPDATE_FAILED,
        RESULT_SERIALIZATION_FAILED,
        FATAL_ERROR_IN_API_LOGIC,
        ROUTING_FAILED,
        PARAMETER_FEEDBACK_FAILED,
        RESULT_FEEDBACK_FAILED,
        TELEMETRY_SEND_FAILED,
    }
}

namespace BelviLix.AutoDesign.Logic.Enums.Internal
{
    /// <summary>
    /// The Logic module's progress message codes. Member names form resource keys and log tags.
    /// </summary>
    internal enum MessageCode
    {
        GENERIC = 0,
        INITIALIZING_MODULE,
        MAIN_LOGIC_ROUTING_REQUESTED_SERIALIZED,
        MAIN_LOGIC_ROUTING_REQUESTED,
        MAIN_LOGIC_PARAMETER_DESERIALIZATION,
        MAIN_LOGIC_PARAMETER_SERIALIZATION,
        MAIN_LOGIC_PARAMETER_VALIDATION,
        MAIN_LOGIC_PARAMETER_PREPARATION,
        MAIN_LOGIC_ACTUAL_ROUTING,
        MAIN_LOGIC_RESULT_PREPARATION,
        MAIN_LOGIC_RESULT_VALIDATION,
        MAIN_LOGIC_RESULT_SERIALIZATION,
        MAIN_LOGIC_ERROR_RESULT,
        MAIN_LOGIC_ERROR_RESULT_FALLBACK,
        MAIN_LOGIC_PARAMETER_FEEDBACK,
        MAIN_LOGIC_RESULT_FEEDBACK,
        TELEMETRY_SEND,
    }
}

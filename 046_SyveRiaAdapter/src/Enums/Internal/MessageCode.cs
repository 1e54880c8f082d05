
/*
 * Lists informational message codes whose names serve as log codes and text-resource keys.
 */
namespace SyveRia.Adapter.Enums.Internal
{
    internal enum MessageCode
    {
        NONE = 0,
        GENERIC = 1,
        INITIALIZING_MODULE = 2,

        ROUTING_REQUESTED = 3,
        PARAMETER_CONVERSION = 4,
        ROUTING_START = 5,
        ROUTING_END = 6,
        RESULT_CONVERSION = 7
    }
}

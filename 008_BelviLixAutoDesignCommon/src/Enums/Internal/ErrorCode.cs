/*
 * Internal error identifiers grouped by area: one per severity level, authentication,
 * authorization, startup and registry access. NONE is the zero default.
 */
namespace BelviLix.AutoDesign.Common.Enums.Internal
{
    internal enum ErrorCode
    {
        NONE,

        GENERIC_INFO,
        UNSPECIFIED_WARNING,
        UNSPECIFIED_ERROR,
        UNSPECIFIED_FATAL_ERROR,

        /// <summary>
        /// Both auth groups split failures into bad request, invalid and internal.
        /// </summary>
        AUTHENTICATION_FAILED_BAD_REQUEST,
        AUTHENTICATION_FAILED_INVALID,
        AUTHENTICATION_FAILED_INTERNAL,

        AUTHORIZATION_FAILED_BAD_REQUEST,
        AUTHORIZATION_FAILED_INVALID,
        AUTHORIZATION_FAILED_INTERNAL,

        ONLINE_CONFIG_LOAD_FAILED,
        TEMP_FOLDER_CREATION_FAILED,
        INITIALIZATION_FAILED,

        REGISTRY_IO_FAILED,
        REGISTRY_READ_FAILED,
        REGISTRY_WRITE_FAILED,
        REGISTRY_NO_ACCESS,
    }
}

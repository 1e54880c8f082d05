/*
 * Declares four levels, Info, Success, Warning and Error, numbered 0 to 3.
 */
namespace RadiatorConnections.UI.Enums
{
    public enum NotifyLevel
    {
        Info,
        Success,
        Warning,
        Error,
    }
}

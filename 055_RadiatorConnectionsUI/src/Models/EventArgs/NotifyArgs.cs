using RadiatorConnections.UI.Enums;

namespace RadiatorConnections.UI.Models.EventArgs
{
    /// <summary>
    /// A user notification: its level and text.
    /// </summary>
    public class NotifyArgs : System.EventArgs
    {
        public NotifyArgs(NotifyLevel level, string message)
        {
            Level = level;
            Message = message;
        }

        public NotifyLevel Level { get; }
        public string Message { get; }
    }
}

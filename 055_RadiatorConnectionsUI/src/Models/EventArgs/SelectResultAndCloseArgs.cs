using RadiatorConnections.UI.Enums;

namespace RadiatorConnections.UI.Models.EventArgs
{
    /// <summary>
    /// The result chosen when the viewer is closed.
    /// </summary>
    public class SelectResultAndCloseArgs : System.EventArgs
    {
        public SelectResultAndCloseArgs(ResultType resultType)
        {
            ResultType = resultType;
        }

        public ResultType ResultType { get; }
    }
}

namespace BelviLix.AutoDesign.ServiceApp.Models.Events
{
    /// <summary>
    /// A request to end the app, with the exit code to end it with.
    /// </summary>
    public class ExitRequestedEventArgs : EventArgs
    {
        public ExitRequestedEventArgs(int exitCode = 0)
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; }
    }
}

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Debug Console provider, for adding debug infos while in GRPC operations
    /// Try methods catch exceptions and return false; the plain methods let exceptions reach the
    /// caller.
    /// </summary>
    public interface IDebugConsoleService
    {
        /// <summary>
        /// The Try methods report failure through their return value, while the others have no such
        /// result.
        /// </summary>
        bool HasConsole { get; }
        bool TryOpenConsole();
        bool TryCloseConsole();

        bool TryWriteLine(string str);
        void WriteLine(string str);

        bool TryWrite(string str);
        void Write(string str);

        bool TryReadLine(out string str);
        string ReadLine();
    }
}

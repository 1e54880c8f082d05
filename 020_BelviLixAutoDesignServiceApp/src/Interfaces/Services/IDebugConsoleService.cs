namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Try methods catch exceptions and return false; the plain methods let exceptions reach the
    /// caller.
    /// </summary>
    public interface IDebugConsoleService
    {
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

/*
 * Lists the modes the application can run in; Unknown is the zero default.
 */
namespace BelviLix.AutoDesign.ServiceApp.Enums
{
    public enum AppRunMode
    {
        Unknown,
        Background,
        Console,
        WPF,
        LegacyWPF,
    }
}

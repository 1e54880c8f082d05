/*
 * Reports a GUI-enabled flag read from one internal static field shared by every instance.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Services.Configuration;

public class UIConfigurationService : IUIConfigurationService
{
    internal static bool _IsGUIEnabled;
    public bool IsGUIEnabled => _IsGUIEnabled;
}

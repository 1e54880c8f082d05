/*
 * Reports whether the GUI is enabled from one static flag shared by every instance. The flag is
 * false until code in the same assembly sets it.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    internal class UIConfigurationService : IUIConfigurationService
    {
        internal static bool _IsGUIEnabled;
        public bool IsGUIEnabled => _IsGUIEnabled;
    }
}
#pragma warning restore CS1591

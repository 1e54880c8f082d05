/*
 * Reports whether a graphical interface is enabled.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IUIConfigurationService
    {
        bool IsGUIEnabled { get;  }
    }
}

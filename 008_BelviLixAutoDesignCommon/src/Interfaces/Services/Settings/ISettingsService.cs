namespace BelviLix.AutoDesign.Common.Interfaces.Services.Settings
{
    /// <summary>
    /// User settings of the application; SettingsService implements it.
    /// </summary>
    public interface ISettingsService
    {
    }
}

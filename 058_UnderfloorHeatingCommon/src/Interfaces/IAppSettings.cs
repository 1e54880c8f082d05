/*
 * Looks up a configuration value as a string by its key.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    public interface IAppSettings
    {
        string GetSetting(string key);
    }
}

/*
 * Reads one value by key from the appSettings section of the executing assembly's own
 * configuration file.
 */
using System.Configuration;
using System.Reflection;
using UnderfloorHeating.Common.Interfaces;

namespace UfhRoute2DViewer.Services
{
    public class SyradexAppSettings : IAppSettings
    {
        public string GetSetting(string key)
        {
            return ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location).AppSettings.Settings[key].Value;
        }
    }
}

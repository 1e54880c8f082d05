// Reads the plug-in's settings from HKEY_LOCAL_MACHINE.
using Microsoft.Win32;

namespace BelviLix.Plugins
{
    public static class WinRegistryReader
    {
        /// <summary>The value under HKLM\keyPath, or default(T) when the key or value is missing or of another type.</summary>
        public static T GetRegistryValueData<T>(string keyPath, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName) is T value ? value : default(T);
            }
        }

        /// <summary>Writes a string value under the full key name (e.g. "HKEY_CURRENT_USER\\SOFTWARE\\..."), creating the key.</summary>
        public static void WriteToRegistry(string keyName, string valueName, string value)
        {
            Registry.SetValue(keyName, valueName, value);
        }
    }
}

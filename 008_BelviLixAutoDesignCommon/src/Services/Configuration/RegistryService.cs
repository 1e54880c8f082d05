using System;
using Microsoft.Win32;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Services.Configuration;

/// <summary>
/// Reads add-in settings from the registry, checking both the per-user (HKCU) and machine-wide
/// (HKLM) keys.
/// </summary>
public class RegistryService : IRegistryService
{
    internal const string WelvidorCurrentUserRegistryKey = "HKEY_CURRENT_USER\\Software\\Welvidor Oy";
    private const string UserIdRegistryName = "Id";

    private const string WelvidorLocalMachineRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Welvidor Oy";
    private const string MADRegistryKeyName = "BelviLix Automatic Design";

    private static readonly string MADRegistryHKLM = $@"HKEY_LOCAL_MACHINE\SOFTWARE\Welvidor Oy\{MADRegistryKeyName}";
    private static readonly string MADRegistryHKCU = $@"HKEY_CURRENT_USER\Software\Welvidor Oy\{MADRegistryKeyName}";
    internal const string ConfigApiUrlRegistryName = "ConfigApiUrl";
    internal const string TelemetryEnabledRegistryName = "TelemetryEnabled";
    internal const string FeedbackEnabledRegistryName = "FeedbackEnabled";
    internal const string FeedbackSavingEnabledRegistryName = "FeedbackSavingEnabled";
    private const string DebugBehaviorRegistryName = "DebugBehavior";

    private string _UserId;
    public string UserId
    {
        get
        {
            // Read or created once per instance, then cached.
            _UserId ??= GetOrCreateBelviLixUserIdOnRegistry();
            return _UserId;
        }
    }

    /// <summary>
    /// Tries to read an int value from registry key and returns as specified bit value as boolean value, returns false instead of throwing exceptions
    /// </summary>
    /// <param name="registryKey">Registry key to read from</param>
    /// <param name="valueName">name of the value</param>
    /// <param name="bitNumber">number of bit to read, starting from 1 for the first least significant bit</param>
    /// <param name="value">field to store the value</param>
    /// <returns>true if value was received, otherwise false</returns>
    public static bool TryGetBitValue(string registryKey, string valueName, int bitNumber, out bool value)
    {
        try
        {
            bool? nullableValue = GetBitValue(registryKey, valueName, bitNumber);
            value = nullableValue ?? default;
            return nullableValue.HasValue;
        }
        catch (Exception)
        {
            value = default;
            return false;
        }
    }

    /// <summary>
    /// Tries to read an int value from registry key and returns as specified bit value as nullable boolean
    /// </summary>
    /// <param name="registryKey">Registry key to read from</param>
    /// <param name="valueName">name of the value</param>
    /// <param name="bitNumber">number of bit to read, starting from 1 for the first least significant bit</param>
    /// <returns>A boolean value if received, otherwise null</returns>
    public static bool? GetBitValue(string registryKey, string valueName, int bitNumber)
    {
        try
        {
            object value = Registry.GetValue(registryKey, valueName, null);
            // bitNumber is 1-based: bit 1 tests mask 1, bit 3 tests mask 4; a value that is not a
            // DWORD makes the cast throw.
            return value is null ? null : ((int)value & (1 << (bitNumber - 1))) != 0;
        }
        catch (Exception) { throw; }
    }

    public static bool TryGetStringValue(string registryKey, string valueName, out string value, bool throwExceptionIfNullOrEmpty = true)
    {
        try
        {
            value = GetStringValue(registryKey, valueName, throwExceptionIfNullOrEmpty);
            return true;
        }
        catch (Exception)
        {
            value = default;
            return false;
        }
    }

    public static string GetStringValue(string registryKey, string valueName, bool throwExceptionIfNullOrEmpty = true)
    {
        try
        {
            string value = Registry.GetValue(registryKey, valueName, null) as string;
            // An empty string counts as missing, like null.
            if (throwExceptionIfNullOrEmpty && string.IsNullOrEmpty(value)) { throw new NullReferenceException($"Received null value from registry ({registryKey}->{valueName})."); }
            return value;
        }
        catch (Exception) { throw; }
    }

    public string ConfigUrl => GetConfigUrlFromRegistry();

    public bool ReadFeedbackEnabled(bool defaultValue = true)
    {
        // The global telemetry switch under the company key also gates feedback; when that value
        // is absent it counts as enabled.
        return GetTelemetryEnabledFromRegistry(true) &&
               GetMADFeedbackEnabledFromRegistry(defaultValue);
    }

    public bool ReadTelemetryEnabled(bool defaultValue = true)
    {
        return GetTelemetryEnabledFromRegistry(true) &&
               GetMADTelemetryEnabledFromRegistry(defaultValue);
    }
    public bool ReadFeedbackSavingEnabled(bool defaultValue = false)
    {
        return GetMADFeedbackSavingEnabledFromRegistry(defaultValue);
    }

    private static bool GetMADFeedbackEnabledFromRegistry(bool defaultValue)
    {
        // A value that is missing or unreadable falls back to defaultValue; either level set to 0
        // disables feedback.
        bool? userValue = TryGetBitValue(MADRegistryHKCU, FeedbackEnabledRegistryName, 1, out bool userBit) ? userBit : defaultValue;
        bool? machineValue = TryGetBitValue(MADRegistryHKLM, FeedbackEnabledRegistryName, 1, out bool machineBit) ? machineBit : defaultValue;

        return userValue.Value && machineValue.Value;
    }

    /// <summary>
    /// Get value that tells if telemetry is allowed.
    /// 
    /// Telemetry is disabled if either the user level (HKCU) or the machine level (HKLM) setting disables it.
    /// A missing setting falls back to the given default value.
    /// </summary>
    /// <param name="defaultValue">default value if value was not read from registry</param>
    /// <returns></returns>
    private static bool GetMADTelemetryEnabledFromRegistry(bool defaultValue)
    {
        bool? userValue = TryGetBitValue(MADRegistryHKCU, TelemetryEnabledRegistryName, 1, out bool userBit) ? userBit : defaultValue;
        bool? machineValue = TryGetBitValue(MADRegistryHKLM, TelemetryEnabledRegistryName, 1, out bool machineBit) ? machineBit : defaultValue;

        return userValue.Value && machineValue.Value;
    }
    private static bool GetMADFeedbackSavingEnabledFromRegistry(bool defaultValue)
    {
        // Only the machine-level setting is consulted for feedback saving.
        bool? machineValue = TryGetBitValue(MADRegistryHKLM, FeedbackSavingEnabledRegistryName, 1, out bool machineBit) ? machineBit : defaultValue;
        return machineValue.Value;
    }

    private static bool GetTelemetryEnabledFromRegistry(bool defaultValue)
    {
        try
        {
            object value = Registry.GetValue(WelvidorCurrentUserRegistryKey, TelemetryEnabledRegistryName, null);
            if (value is null) { return defaultValue; }

            // Binary values are read as byte arrays
            if (value is byte[] memValue) { return memValue.Length > 0 && memValue[0] > 0; }
            else { return Convert.ToInt32(value) > 0; }
        }
        catch (Exception) { return defaultValue; }
    }

    private static string GetOrCreateBelviLixUserIdOnRegistry()
    {
        try
        {
            // Read or create ID
            string userid = GetBelviLixUserIdFromRegistry(false);
            // A missing or empty Id is replaced by a new GUID written to HKCU, so the id stays
            // stable across sessions.
            if (string.IsNullOrEmpty(userid)) { userid = CreateBelviLixUserIdToRegistry(); }
            return userid;
        }
        catch (Exception) { throw; }
    }

    private static string GetBelviLixUserIdFromRegistry(bool throwExceptionIfNullOrEmpty = true)
    {
        return GetStringValue(WelvidorCurrentUserRegistryKey, UserIdRegistryName, throwExceptionIfNullOrEmpty);
    }

    private static string CreateBelviLixUserIdToRegistry()
    {
        try
        {
            string guid = Guid.NewGuid().ToString("D"); // ### Guid: dddddddd-dddd-dddd-dddd-dddddddddddd
            Registry.SetValue(WelvidorCurrentUserRegistryKey, UserIdRegistryName, guid);
            return guid;
        }
        catch (Exception) { throw; }
    }

    private string GetConfigUrlFromRegistry(bool throwExceptionIfNullOrEmpty = true)
    {
        return GetStringValue(MADRegistryHKLM, ConfigApiUrlRegistryName, throwExceptionIfNullOrEmpty);
    }
}

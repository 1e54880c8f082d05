using System;
using Microsoft.Win32;

namespace MagiTelemetry.Lib.Classes
{
    /// <summary>
    /// Decides whether telemetry is sent. The base reads the user's opt-in from a registry
    /// value (non-zero is on); a missing value gives the default.
    /// </summary>
    public class MagiTelemetryEnabler
    {
        private readonly string keyName;
        private readonly string valueName;
        private readonly bool defaultValue;

        protected MagiTelemetryEnabler()
        {
        }

        private MagiTelemetryEnabler(string keyName, string valueName, bool defaultValue)
        {
            this.keyName = keyName;
            this.valueName = valueName;
            this.defaultValue = defaultValue;
        }

        public static MagiTelemetryEnabler FromRegistry(string keyName, string valueName, bool defaultValue)
        {
            return new MagiTelemetryEnabler(keyName, valueName, defaultValue);
        }

        public virtual bool IsEnabled()
        {
            if (keyName == null)
                return defaultValue;
            try
            {
                object value = Registry.GetValue(keyName, valueName, null);
                if (value == null)
                    return defaultValue;
                return Convert.ToInt64(value) != 0;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}

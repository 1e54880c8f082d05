/*
 * Extension forms that forward to GenericUtils.GetVersionNumber and
 * ButtonUtils.ApplyOnlyDataChanges, so callers can write assembly.GetVersionNumber() or
 * buttons.ApplyOnlyDataChanges(infos).
 */
using System.Collections.Generic;
using System.Reflection;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Views;

namespace DalneNex.Connect.Common.PluginSettings
{
    /// <summary>The extension forms of the settings helpers.</summary>
    public static class PluginSettingsExtensions
    {
        public static string GetVersionNumber(this Assembly assembly) => GenericUtils.GetVersionNumber(assembly);

        public static void ApplyOnlyDataChanges<T>(this List<T> buttons, List<ConnectFeatureInfo> infos) where T : Button
        {
            ButtonUtils.ApplyOnlyDataChanges(buttons, infos);
        }
    }
}

/*
 * Copies state from cloud feature infos onto ribbon buttons, matched by feature key. ApplyChanges
 * also gathers one text line for each button whose enabled or visible state changed. The
 * ApplyOnlyDataChanges entry points pass no collector, so they build no text. The class also holds
 * the shared tooltip width and the button-name prefix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Views;
using RenriRix;

namespace DalneNex.Connect.Common
{
    /// <summary>Applies feature infos to the buttons of a module and names the ribbon items.</summary>
    public static class ButtonUtils
    {
        /// <summary>
        /// The width is 300 until Use2022TooltipSize sets it to 400; it is static, so every reader
        /// afterwards sees 400.
        /// </summary>
        public static int RibbonTooltipWidthPx { get; private set; } = 300;

        /// <summary>AutoCAD 2022 and later draw wider tooltips.</summary>
        public static void Use2022TooltipSize()
        {
            RibbonTooltipWidthPx = 400;
        }

        public static string FeatureKeyToButtonName(string featureKey)
        {
            // A null key gives a null name rather than the bare prefix.
            return featureKey == null ? null : "BelviLixConnect_" + featureKey;
        }

        public static void ApplyOnlyDataChanges<T>(List<T> buttons, List<ConnectFeatureInfo> infos) where T : Button
        {
            // The change text is built and then discarded.
            ApplyChanges(buttons, infos, out _);
        }

        public static void ApplyOnlyDataChanges(Button button, ConnectFeatureInfo info)
        {
            Apply(button, info, null);
        }

        /// <summary>
        /// Copies each feature info onto the buttons of the same feature key; changes lists the
        /// buttons whose state changed, one line each.
        /// </summary>
        public static void ApplyChanges<T>(List<T> buttons, List<ConnectFeatureInfo> infos, out string changes) where T : Button
        {
            var sb = new StringBuilder();
            if (buttons != null && infos != null)
            {
                foreach (var button in buttons)
                {
                    // The first info with a matching key wins and later duplicates are ignored;
                    // buttons with no match, like null lists, are left untouched.
                    var info = infos.FirstOrDefault(i => i != null && i.Key == button.FeatureKey);
                    if (info != null)
                        Apply(button, info, sb);
                }
            }
            changes = sb.ToString();
        }

        private static void Apply(Button button, ConnectFeatureInfo info, StringBuilder changes)
        {
            if (button == null || info == null)
                return;
            // The line is written before the assignments so that old and new values can be
            // compared; only enabled or visible differences count, e.g. "K: enabled False, visible
            // True".
            if (changes != null && (button.IsEnabled != info.IsEnabled || button.IsVisible != info.IsVisible))
                changes.AppendLine($"{button.FeatureKey}: enabled {info.IsEnabled}, visible {info.IsVisible}");
            button.IsEnabled = info.IsEnabled;
            button.IsVisible = info.IsVisible;
            // A null stack key keeps the button's current one, and the dialog flag is copied only
            // when the info sets it.
            button.FeatureStackKey = info.FeatureStackKey ?? button.FeatureStackKey;
            if (info.UseBelviLixDialogs.HasValue)
                button.UseBelviLixDialogs = info.UseBelviLixDialogs.Value;
            // Looks for a URL under HelpKey first, then for the feature's help URL by Key; if both
            // are null, the button keeps its existing Help.
            var helpUrl = ConfigManager.Endpoint.GetUrl(info.HelpKey) ?? ConfigManager.Endpoint.GetFeatureHelpUrl(info.Key);
            if (helpUrl != null)
                button.Help = new ButtonHelp { Path = helpUrl };
        }
    }
}

/*
 * Looks up strings from the embedded "RenriRix.Resources" resource set through one shared
 * ResourceManager, in Culture. Each named property is a lookup with a fixed key. ResourceManager
 * returns null for a missing key, and ResourceHandler replaces that null with the code's name.
 */
using System.Globalization;
using System.Resources;

namespace RenriRix
{
    /// <summary>The texts of Resources.resx: window and browser labels and the texts of each ResourceCode.</summary>
    internal static class Resources
    {
        internal static ResourceManager ResourceManager { get; } = new ResourceManager("RenriRix.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// While this is null, ResourceManager uses the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string GetString(string name) => ResourceManager.GetString(name, Culture);

        /// <summary>
        /// nameof makes each property's name its key, so renaming a property changes the key it
        /// looks up.
        /// </summary>
        internal static string WindowShowButtons => GetString(nameof(WindowShowButtons));
        internal static string WindowHideButtons => GetString(nameof(WindowHideButtons));
        internal static string WindowSettings => GetString(nameof(WindowSettings));
        internal static string WindowBack => GetString(nameof(WindowBack));
        internal static string WindowAbout => GetString(nameof(WindowAbout));
        internal static string WindowHelp => GetString(nameof(WindowHelp));
        internal static string BrowserReload => GetString(nameof(BrowserReload));
    }
}

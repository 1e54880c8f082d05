using RenriRix.Enums;
using RenriRix.ViewModels;

namespace RenriRix
{
    /// <summary>
    /// The browser window of the session, once the host has created it, and the browser engine
    /// all browser views share.
    /// </summary>
    public class BrowserManager
    {
        private static EO.WebEngine.Engine eoEngine;

        public static BrowserManager Instance { get; private set; }

        public static bool HasInstance => Instance != null;

        /// <summary>The engine, named by the host's prefix (ControllerRuntimeInfo.EOWPNamePrefix).</summary>
        public static EO.WebEngine.Engine EOEngine => eoEngine ?? (eoEngine = EO.WebEngine.Engine.Create(ConfigManager.Runtime.EOWPNamePrefix ?? "renririx"));

        public MainWindowViewModel MainWindowViewModel { get; }

        public string CurrentFeatureKey { get; set; }

        private BrowserManager(MainWindowViewModel mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
        }

        public static BrowserManager Create(MainWindowViewModel mainWindowViewModel)
        {
            Instance = new BrowserManager(mainWindowViewModel);
            return Instance;
        }

        /// <summary>Shows the message in the window's info bar; false when there is no window.</summary>
        public bool ShowMessage(string message, ErrorLevel level)
        {
            if (MainWindowViewModel == null)
                return false;
            MainWindowViewModel.ShowMessage(message, level);
            return true;
        }
    }
}

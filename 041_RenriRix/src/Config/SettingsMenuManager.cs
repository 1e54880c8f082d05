using RenriRix.ViewModels;

namespace RenriRix.Config
{
    /// <summary>The settings menu of the main window, once the host has created it.</summary>
    public class SettingsMenuManager
    {
        public static SettingsMenuManager Instance { get; private set; }

        public SettingsViewModel ViewModel { get; }

        private SettingsMenuManager(SettingsViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public static SettingsMenuManager Create(SettingsViewModel viewModel)
        {
            Instance = new SettingsMenuManager(viewModel);
            return Instance;
        }
    }
}

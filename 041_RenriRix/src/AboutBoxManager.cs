/*
 * Shows an information message box captioned with DialogTitle, listing the controller assembly's
 * version and folder below the title.
 */
using System.Windows;

namespace RenriRix
{
    /// <summary>The controller's about box: its title, version and folder.</summary>
    public static class AboutBoxManager
    {
        public static void ShowAboutDialogFromFrame()
        {
            string text = $"{ConfigManager.DialogTitle}\n\nRenriRix {Utils.AssemblyInfoHandler.AssemblyVersion}\n{Utils.AssemblyInfoHandler.AssemblyDirectory}";
            MessageBox.Show(text, ConfigManager.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

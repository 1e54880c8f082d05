// Stand-in for MahApps.Metro's MetroWindow: a plain WPF window with the close-button switches.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool IsCloseButtonEnabled { get; set; } = true;
    }
}

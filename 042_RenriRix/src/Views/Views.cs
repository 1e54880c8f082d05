/*
 * WPF views built in code rather than markup. The main window stacks the page frame and an info
 * popup in one grid. One page hosts the EO web control, and the settings page binds to its
 * SettingsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MahApps.Metro.Controls;
using RenriRix.ViewModels;

namespace RenriRix.Views
{
    /// <summary>
    /// The controller's main window: a frame showing the active page and an info popup at the
    /// bottom for messages.
    /// </summary>
    public class MainWindowView : MetroWindow
    {
        /// <summary>
        /// The frame's own navigation bar is hidden, so pages change only through code.
        /// </summary>
        public Frame ActiveViewContrainer { get; } = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
        public Label InfoLabel { get; } = new Label { Height = 30 };
        public Popup InfoPopup { get; } = new Popup { Placement = PlacementMode.Relative };

        public Window Window => this;

        public MainWindowView()
        {
            Title = ConfigManager.DialogTitle;
            Width = 1200;
            Height = 800;
            // The popup is positioned relative to the window, and the fixed-height label is its
            // only content.
            InfoPopup.PlacementTarget = this;
            InfoPopup.Child = InfoLabel;
            var grid = new Grid();
            grid.Children.Add(ActiveViewContrainer);
            grid.Children.Add(InfoPopup);
            Content = grid;
        }
    }

    /// <summary>The page that hosts the browser control.</summary>
    public class WebBrowserView : Page
    {
        public EO.Wpf.WebControl BrowserControl { get; } = new EO.Wpf.WebControl();

        public WebBrowserView()
        {
            Content = BrowserControl;
        }
    }

    public class SettingsView : Page
    {
        public SettingsViewModel ViewModel { get; }

        public SettingsView(SettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            // Setting DataContext makes the page's bindings resolve against the view model, such
            // as ActiveSubView.
            DataContext = viewModel;
        }
    }
}

using System.Windows;
using RadiatorConnections.UI.ViewModels;
using RadiatorConnections.UI.Views;

namespace RadiatorConnections.UI
{
    /// <summary>
    /// The viewer window: it hosts the user controls page over the main view model's shared state
    /// and closes when a result is chosen.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(MainViewModel mainViewModel)
        {
            InitializeComponent();
            DataContext = mainViewModel;
            mainViewModel.Shared.MainView = this;
            mainViewModel.CloseRequested += (sender, args) => Close();
            UserControlsFrame.Content = new UserControlsView(mainViewModel.Shared, this);
        }
    }
}

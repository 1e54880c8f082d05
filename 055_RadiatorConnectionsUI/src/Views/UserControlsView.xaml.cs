/*
 * Code-behind for a page that loads its XAML, binds it to a new UserControlsViewModel over the
 * given shared values, and keeps the main window reference.
 */
using RadiatorConnections.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace RadiatorConnections.UI.Views
{
    /// <summary>
    /// Interaction logic for UserControlsView.xaml
    /// </summary>
    public partial class UserControlsView : Page
    {
        private MainWindow Main { get; }
        public UserControlsView(SharedValuesViewModel shared, MainWindow mainView)
        {
            this.InitializeComponent();
            this.DataContext = new UserControlsViewModel(shared);
            this.Main = mainView;            
        }
    }
}

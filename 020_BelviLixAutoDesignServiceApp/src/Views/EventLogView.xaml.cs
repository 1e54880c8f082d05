/*
 * Code-behind for a WPF page that builds its view model from the page's dispatcher, the page
 * itself and the supplied services, then binds it as the data context.
 */
using System.Windows.Controls;

using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.ViewModels;

namespace BelviLix.AutoDesign.ServiceApp.Views {
    /// <summary>
    /// Interaction logic for EventLogView.xaml
    /// </summary>
    partial class EventLogView : Page {
        public EventLogViewModel ViewModel {
            get; private set;
        }

        public EventLogView(IAppServices services) {
            InitializeComponent();
            ViewModel = new EventLogViewModel(Dispatcher, this, services);
            // XAML bindings on this page resolve against this view model.
            DataContext = ViewModel;
        }
    }
}

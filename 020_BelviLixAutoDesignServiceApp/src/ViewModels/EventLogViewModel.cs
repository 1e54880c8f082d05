/*
 * Holds log lines as an observable list that the event log view binds to.
 */
using System.Collections.ObjectModel;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Views;
namespace BelviLix.AutoDesign.ServiceApp.ViewModels
{
    internal class EventLogViewModel : ViewModelBase
    {
        public ObservableCollection<string> LogItems { get; } = new ObservableCollection<string>();
        EventLogView View { get; set; }

        public EventLogViewModel(System.Windows.Threading.Dispatcher dispatcher, 
            EventLogView view, IAppServices services)
            : base(dispatcher, services)
        {
        }

        public void PushLogText(string txt)
        {
            // Adding raises the collection's own change event for bound lists. The property
            // notification after it also tells bindings on LogItems itself to refresh.
            LogItems.Add(txt);
            OnPropertyChanged(nameof(LogItems));
        }
    }
}

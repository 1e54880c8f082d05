// Welvidor.WPFAPI, the maker's view-model library, is not in the repo: the one member its callers use.
using System.ComponentModel;

namespace Welvidor.WPFAPI.ViewModels
{
    public class VMBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.Windows.Controls;

namespace BelviLix.AutoDesign.ServiceApp.Models.Events
{
    /// <summary>
    /// A view added to the navigation, under its key.
    /// </summary>
    public class ViewAddedEventArgs : EventArgs
    {
        public ViewAddedEventArgs(string key, Page view)
        {
            Key = key;
            View = view;
        }

        public string Key { get; }

        public Page View { get; }
    }
}

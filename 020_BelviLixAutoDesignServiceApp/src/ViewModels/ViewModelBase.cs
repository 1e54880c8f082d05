using BelviLix.AutoDesign.Common.Interfaces.Services;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace BelviLix.AutoDesign.ServiceApp.ViewModels
{
    abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected Dispatcher Dispatcher { get; set; }
        protected IAppServices Services { get; }

        protected Services.PeriodicalInvokeService ViewRefreshService { get; set; }

        public ViewModelBase(Dispatcher dispatcher, IAppServices services)
        {
            Dispatcher = dispatcher;
            Services = services;
            ViewRefreshService = new Services.PeriodicalInvokeService(OnAllPropertiesChanged);
        }

        /// <summary>
        /// Occures when the value of one of the properties changes
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Triggers the PropertyChanged to inform the related views
        /// </summary>
        public void OnAllPropertiesChanged()
        {
            // A null property name tells WPF bindings that every property changed.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Triggers the PropertyChanged to inform the related views
        /// </summary>
        /// <param name="propertyName">Name of the property to inform</param>
        public void OnPropertyChanged(string? propertyName = null)
        {
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                // The local copy stops a handler removed after the null check from causing a null
                // call.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    try
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                    catch (InvalidOperationException)
                    {
                        // Joining the current thread never completes, so this only pauses the
                        // interface thread for 100 ms before trying again.
                        Thread.CurrentThread.Join(100);
                        // Retry once; a further InvalidOperationException reaches the caller.
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }

                }
            }
            else
            {
                // Calls from other threads are queued, not awaited, so the caller returns before
                // views are notified.
                Dispatcher.BeginInvoke(() => OnPropertyChanged(propertyName), Array.Empty<object>());
            }
        }
    }
}

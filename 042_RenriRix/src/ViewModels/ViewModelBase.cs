/*
 * Base classes for the view models. ViewModelBase raises PropertyChanged.
 * ViewModelWithNavigationBase maps string keys to Pages and drives a NavigationService. It keeps
 * ActiveViewKey current both when it navigates itself and when the frame reports any navigation.
 * Pages must be registered with SetOrAddView before TryNavigate can find them, because lookup uses
 * the AppView value's name. RelayCommand wraps delegates, and SettingsViewModel tracks which
 * settings section is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using RenriRix.Enums;

namespace RenriRix.ViewModels
{
    /// <summary>Base of the view models: the UI dispatcher and property change notification.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected Dispatcher Dispatcher { get; }

        protected ViewModelBase(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged; null tells that every property changed.</summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A view model whose window shows one of several pages, by key, in a frame.</summary>
    public abstract class ViewModelWithNavigationBase : ViewModelBase
    {
        /// <summary>
        /// Keys are compared with key.ToString() of an AppView, so a page must be added under
        /// exactly that enum name to be reachable.
        /// </summary>
        private readonly Dictionary<string, Page> views = new Dictionary<string, Page>();

        protected NavigationService Navigator { get; }

        public string ActiveViewKey { get; private set; }

        /// <summary>
        /// False when the view model was built without a navigator.
        /// </summary>
        public bool CanGoBack => Navigator != null && Navigator.CanGoBack;

        protected ViewModelWithNavigationBase(Dispatcher dispatcher, NavigationService navigator) : base(dispatcher)
        {
            Navigator = navigator;
            if (Navigator != null)
            {
                // Navigated also fires for back navigation, so the key is taken from the page
                // actually shown. Passing null to OnPropertyChanged refreshes every binding,
                // including CanGoBack.
                Navigator.Navigated += (sender, args) =>
                {
                    ActiveViewKey = GetKey(args.Content as Page);
                    OnPropertyChanged(null);
                };
            }
        }

        public virtual void SetOrAddView(string key, Page view)
        {
            // Assigning through the indexer replaces a page already stored under the key instead
            // of throwing on a duplicate.
            views[key] = view;
        }

        /// <summary>Shows the page set under the key; false when there is none.</summary>
        public bool TryNavigate(AppView key, bool addToJournal)
        {
            if (Navigator == null || !views.TryGetValue(key.ToString(), out Page view))
                return false;
            // Without the journal, all earlier back entries are removed before navigating.
            if (!addToJournal)
            {
                while (Navigator.CanGoBack)
                    Navigator.RemoveBackEntry();
            }
            // This is set before Navigate so the key is right immediately; the Navigated handler
            // later sets it again from the shown page.
            ActiveViewKey = key.ToString();
            // Returns NavigationService's own result for starting the navigation.
            return Navigator.Navigate(view);
        }

        protected void NavigateBackward()
        {
            if (CanGoBack)
                Navigator.GoBack();
        }

        private string GetKey(Page page)
        {
            foreach (var kvp in views)
            {
                // Pages match by instance, not by equality. When content is not a registered page,
                // GetKey returns the previous ActiveViewKey unchanged.
                if (ReferenceEquals(kvp.Value, page))
                    return kvp.Key;
            }
            return ActiveViewKey;
        }
    }

    /// <summary>A command that calls the given methods.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Func<object, bool> canExecute;
        private readonly Action<object> execute;

        public RelayCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            // execute is required, while canExecute may be null, which makes the command always
            // executable.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);

        /// <summary>
        /// CanExecuteChanged is raised only when this is called; the command does not listen for
        /// requery events on its own.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The settings page's model: which sub view (section) it shows.</summary>
    public class SettingsViewModel : ViewModelBase
    {
        public SettingsSubView ActiveSubView { get; private set; } = SettingsSubView.Proxy;

        public SettingsViewModel(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public void Navigate(SettingsSubView subView, bool addToJournal, bool forceReload)
        {
            // Asking for the shown section again does nothing unless forceReload is set, which
            // re-raises the change for the same value.
            if (ActiveSubView == subView && !forceReload)
                return;
            ActiveSubView = subView;
            OnPropertyChanged(nameof(ActiveSubView));
        }
    }
}

/*
 * Keeps a keyed set of WPF pages and moves a NavigationService between them, tracking which page
 * and key are active. Navigate, NavigateBackward and NavigateForward share an isNavigating flag
 * that is taken without waiting, so an overlapping request fails with false instead of queuing.
 * The service's Navigating and Navigated events feed back into this class. The active page is
 * recomputed from the shown content, back history is cleared unless the last Navigate allowed
 * going back, and the page and its view model are notified, with failures reported as warnings
 * instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces;
using BelviLix.AutoDesign.ServiceApp.Models.Events;

namespace BelviLix.AutoDesign.ServiceApp.ViewModels
{
    internal abstract class NavigationViewModelBase : ViewModelBase
    {
        protected NavigationService Navigator { get; set; }
        /// <summary>
        /// True while a navigation call is in progress; read and written only under navigationLock.
        /// </summary>
        bool isNavigating = false;
        /// <summary>
        /// Set by each successful Navigate and kept for later navigations. While it is false, the
        /// back stack is emptied and NavigateBackward refuses.
        /// </summary>
        protected bool AllowBackwardNavigation { get; private set; }

        object navigationLock = new object();

        protected Dictionary<string, Page> ViewDictionary { get; }
            = new Dictionary<string, Page>();

        protected bool HasNavigatorThatCanGoBack => Navigator?.CanGoBack ?? false;

        public string ActiveViewKey { get; private set; }
        public Page ActiveView { get; private set; }

        public NavigationViewModelBase(Dispatcher dispatcher, NavigationService navigator,
         IAppServices services) : base(dispatcher, services)
        {
            Navigator = navigator;

            if (Navigator != null)
            {
                Navigator.Navigating += NavigatorOnNavigating;
                Navigator.Navigated += NavigatorOnNavigated;
            }
        }

        public virtual void SetOrAddView(string key, Page view)
        {
            // Empty and whitespace keys are rejected with the same ArgumentNullException as a null
            // key.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            var alreadyHad = ViewDictionary.ContainsKey(key);
            // Logged before the write, with a code that tells a replacement from a new entry.
            this.Services.Logger.LogMessage((alreadyHad ? MessageCode.SET_VIEW_REPLACING : MessageCode.SET_VIEW_NEW), (alreadyHad ? "Replacing existing" : "Adding new") + $" view with key {key}.");

            ViewDictionary[key] = view;
            // Raised after the dictionary write, so ViewAdded handlers can already find the page
            // by its key.
            InvokeOnViewAdded(key, view);
            OnPropertyChanged();
        }

        public Page GetView(string key)
        {
            // An unknown key gives null; a null key still throws from the dictionary.
            if (!ViewDictionary.TryGetValue(key, out Page page))
            {
                return null;
            }

            return page;
        }
        public void SetView(string key, Page view)
        {
            // Unlike SetOrAddView, this stores without validation, logging or the ViewAdded event.
            ViewDictionary[key] = view;
        }

        private bool GetNavigationLock()
        {
            if (Navigator == null)
                return false;

            lock (navigationLock)
            {
                // Non-blocking: a second caller, or a nested call on the same thread, gets false
                // at once instead of waiting for the first to finish.
                if (isNavigating)
                    return false;

                isNavigating = true;

                return true;
            }
        }

        private void FreeNavigationLock()
        {
            lock (navigationLock)
            {
                isNavigating = false;
            }
        }

        public virtual bool Navigate(string key, bool allowBackwardNavigation = false, bool addToNavigationHistory = true)
        {
            this.Services.Logger.LogMessage(MessageCode.NAVIGATION_REQUESTED, $"Navigation to '{key}' view requested.");
            var hasLock = GetNavigationLock();

            // A busy or missing navigator ends the request here; the request has still been logged
            // above.
            if (!hasLock)
                return false;

            try
            {
                // An unregistered key returns false and leaves the active view and history
                // untouched.
                if (ViewDictionary.TryGetValue(key, out Page view))
                {
                    // Assigned before Navigator.Navigate, so the Navigating handler already sees
                    // the target. NavigatorOnNavigated later recomputes both from the shown
                    // content.
                    ActiveViewKey = key;
                    ActiveView = view;
                    AllowBackwardNavigation = allowBackwardNavigation;

                    if (!AllowBackwardNavigation)
                    {
                        // History is cleared both here and again after navigation, because the
                        // navigation itself pushes the page being left onto the back stack.
                        ClearNavigationHistory();
                    }
                    // Cancels any navigation that is still loading, so only this one goes ahead.
                    Navigator.StopLoading();
                    Navigator.Navigate(view);

                    OnPropertyChanged();
                    return true;
                }

                return false;
            }
            finally
            {
                // The flag is freed only when this call set it, so a refused call does not clear
                // another call's flag.
                if (hasLock)
                    FreeNavigationLock();
            }
        }
        public bool NavigateBackward()
        {
            // Backward steps are allowed only when the last Navigate asked for them.
            if (!AllowBackwardNavigation)
                return false;

            var hasLock = GetNavigationLock();
            try
            {
                if (Navigator == null)
                    return false;

                if (Navigator.CanGoBack)
                {
                    Navigator.GoBack();
                    return true;
                }

                return false;
            }
            finally
            {
                if (hasLock)
                    FreeNavigationLock();
            }
        }

        public bool NavigateForward()
        {
            var hasLock = GetNavigationLock();
            try
            {
                if (Navigator == null)
                    return false;

                if (Navigator.CanGoForward)
                {
                    Navigator.GoForward();
                    return true;
                }

                return false;
            }
            finally
            {
                if (hasLock)
                    FreeNavigationLock();
            }
        }

        void UpdateActiveViewProperties()
        {
            var newContent = Navigator.Content as Page;

            // Pages are matched by reference. A page that is shown but was never registered makes
            // First throw InvalidOperationException inside the Navigated handler.
            var kvp = ViewDictionary.First(kvp => kvp.Value == newContent);

            ActiveView = kvp.Value;
            ActiveViewKey = kvp.Key;
        }

        void TryNotifyActiveViewModel()
        {
            try
            {
                (ActiveView.DataContext as ViewModelBase)?.OnPropertyChanged();
            }
            catch (Exception e)
            {
                // Failures are wrapped as a warning and handed to the error handler, so the
                // navigation still completes.
                MADException ex = this.Services.ExceptionFactory.Create(Common.Enums.ErrorLevel.Warning, ErrorCode.NAVIGATION_NOTIFICATION_FAILED, "Failed to notify the active view model.", e);

                this.Services.ErrorHandler.HandleException(ex);
            }
        }

        public void ClearNavigationHistory()
        {
            if (Navigator == null)
                return;

            while (Navigator.CanGoBack)
            {
                Navigator.RemoveBackEntry();
            }
        }

        void NavigatorOnNavigating(object sender, NavigatingCancelEventArgs navigatingCancelEventArgs)
        {
            // For GoBack and GoForward, ActiveView is still the page being left; for Navigate, it
            // is already the target.
            if (ActiveView is INavigationContentView navigationContentView)
            {
                try
                {
                    navigationContentView.OnNavigating();
                }
                catch (Exception e)
                {
                    string desc = ActiveView == null ? "Target active view is null on navigation."
                          : navigationContentView == null ? "Target active view is not INavigationContentView."
                          : $"Unexpected error occurred when notifying the target view '{ActiveViewKey}' on navigation start.";

                    MADException ex = this.Services.ExceptionFactory.Create(Common.Enums.ErrorLevel.Warning, ErrorCode.NAVIGATION_NOTIFICATION_FAILED, desc, e);
                    this.Services.ErrorHandler.HandleException(ex);
                }
             
            }
        }

        void NavigatorOnNavigated(object sender, NavigationEventArgs navigationEventArgs)
        {
            // Must run first, because the log line, the history rule and the notifications below
            // all use the active view it sets.
            UpdateActiveViewProperties();
            this.Services.Logger.LogMessage(MessageCode.NAVIGATOR_ON_NAVIGATED, $"Navigator OnNavigated event for '{ActiveViewKey}' view.");
            if (!AllowBackwardNavigation)
            {
                ClearNavigationHistory();
            }

            if (ActiveView is INavigationContentView navigationContentView)
            {
                try
                {
                    navigationContentView.OnNavigated();
                }
                catch (Exception e)
                {
                    string desc = ActiveView == null ? "Active view is null after navigation."
                            : navigationContentView == null ? "Active view is not INavigationContentView."
                            : $"Unexpected error occurred when notifying the target view '{ActiveViewKey}' after navigation.";

                    MADException ex = this.Services.ExceptionFactory.Create(Common.Enums.ErrorLevel.Warning, ErrorCode.NAVIGATION_NOTIFICATION_FAILED, desc, e);
                    this.Services.ErrorHandler.HandleException(ex);
                }
               
            }

            TryNotifyActiveViewModel();

            OnPropertyChanged();
        }

        public event OnViewAddedHandler ViewAdded
        {
            // Forwards to the private OnViewAdded event, so only this class can raise it.
            add { OnViewAdded += value; }
            remove { OnViewAdded -= value; }
        }

        event OnViewAddedHandler OnViewAdded;

        public delegate void OnViewAddedHandler(object sender, ViewAddedEventArgs args);

        void InvokeOnViewAdded(string key, Page view)
        {
            if (OnViewAdded != null)
            {
                OnViewAdded(this, new ViewAddedEventArgs(key, view));
            }
        }
    }
}

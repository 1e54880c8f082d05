/*
 * Drives the main window. On top of the page navigation inherited from NavigationViewModelBase, it
 * refreshes the enabled state of every RelayCommand property after each navigation and remembers
 * the page registered under the Empty key. It also shows level-colored messages in the window's
 * info popup. The navigation service comes from the view's ActiveViewContrainer, so the view must
 * have run InitializeComponent before this constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelviLix.AutoDesign.Common.Enums;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Commands;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Module;

using BelviLix.AutoDesign.ServiceApp.Views;

namespace BelviLix.AutoDesign.ServiceApp.ViewModels
{
    internal class MainWindowViewModel : NavigationViewModelBase
    {
        private List<RelayCommand> _relayCommands;

        /// <summary>
        /// view must not be null. The base call tolerates a missing container, but View.Closing is
        /// subscribed unconditionally.
        /// </summary>
        public MainWindowViewModel(Dispatcher dispatcher, MainWindowView view, IAppServices services) :
            base(dispatcher, view?.ActiveViewContrainer?.NavigationService, services)
        {
            View = view;

            if (Navigator != null)
            {
                // Added after the base class's own Navigated handler, so the active view
                // properties are already updated when the commands re-query CanExecute.
                Navigator.Navigated += NavigatorOnNavigated;
            }
            // When there is no WPF Application, process exit is hooked instead.
            if (Application.Current != null)
            {
                Application.Current.Exit += OnExit;
            }
            else
            {
                AppDomain.CurrentDomain.ProcessExit += CurrentDomainOnProcessExit;
            }

            View.Closing += WindowOnClosing;
        }

        MainWindowView View { get; set; }

        Page EmptyView { get; set; }

        void WindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
        }

        static void OnExit(object sender, ExitEventArgs exitEventArgs)
        {
        }

        static void CurrentDomainOnProcessExit(object sender, EventArgs eventArgs)
        {
        }

        void NavigatorOnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs navigationEventArgs)
        {
            RaiseCanExecuteChangedForAllCommands();
        }

        void RaiseCanExecuteChangedForAllCommands()
        {
            // Built lazily on the first navigation and reused after that. Command properties that
            // are null at that moment, or replaced later, are not picked up.
            if (_relayCommands == null)
            {
                _relayCommands = GetRelayCommands();
            }

            foreach (RelayCommand relayCommand in _relayCommands)
            {
                relayCommand.RaiseCanExecuteChanged();
            }
        }

        List<RelayCommand> GetRelayCommands()
        {
            // Reflection takes public properties whose declared type is exactly RelayCommand, so
            // properties typed as a subclass or an interface are skipped; null values are dropped.
            return GetType().GetProperties()
                .Where(p => p.PropertyType == typeof(RelayCommand))
                .ToList()
                .ConvertAll(p => p.GetValue(this) as RelayCommand)
                .Where(p => p != null)
                .ToList();
        }


        public void SetOrAddView(AppView key, Page view)
        {
            SetOrAddView(key.ToString(), view);
        }

        public override void SetOrAddView(string key, Page view)
        {
            base.SetOrAddView(key, view);

            // Keys are compared as enum names, so both SetOrAddView(AppView.Empty, page) and the
            // string form record EmptyView.
            if (key == AppView.Empty.ToString())
            {
                EmptyView = view;
            }
        }

        private readonly object lockShowMessage = new object();

        /// <summary>
        /// Shows the info popup with a message, colored by the given level.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="lvl"></param>
        public void ShowMessage(string msg, ErrorLevel lvl = ErrorLevel.Info)
        {
            // Invoke runs synchronously on the UI thread and the lock is taken there, so messages
            // are applied one at a time, and a worker never holds the lock while it waits for the
            // UI thread.
            Dispatcher.Invoke(() =>
            {
                lock (lockShowMessage)
                {
                    switch (lvl)
                    {
                        // An undefined ErrorLevel value throws inside the delegate, and
                        // Dispatcher.Invoke rethrows it to the caller.
                        case ErrorLevel.Error:
                            View.InfoLabel.Background = Brushes.Red;
                            break;

                        case ErrorLevel.Warning:
                            View.InfoLabel.Background = Brushes.LightCoral;
                            break;
                        case ErrorLevel.Fatal:
                            View.InfoLabel.Background = Brushes.Orange;
                            break;
                        case ErrorLevel.Info:
                            View.InfoLabel.Background = Brushes.LightBlue;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(lvl), lvl, null);
                    }
                    
                  
                    View.InfoLabel.Content = msg;
                    View.InfoLabel.Width = View.Window.ActualWidth;
                    // The popup strip spans the window width and sits 30 units above the bottom
                    // edge. With ActualHeight 600 and a label Height of 40, its top is at 600 - 30
                    // - 40 = 530.
                    View.InfoPopup.PlacementRectangle = new Rect(new Point(.0, View.Window.ActualHeight - 30 - View.InfoLabel.Height), new Size(View.Window.ActualWidth, View.InfoLabel.Height));

                    // Content and placement are updated either way, but the popup is opened only
                    // on a visible window and closed otherwise.
                    if (View.IsVisible)
                    {
                 
                        View.InfoPopup.IsOpen = true;
                    }
                    else
                    {
                        View.InfoPopup.IsOpen = false;
                    }



                }


            });
            

        }
    }
}

/*
 * Drives the main window: its constructor builds one relay command per title-bar button (show/hide
 * extra buttons, back, settings, about, help) and hooks navigation, application exit and window
 * closing. The button visibilities are computed properties; after a toggle or a navigation every
 * binding and command state is refreshed, using a command list found by reflection. Closing is
 * steered by a one-shot closing action that defaults to hiding the window. A thread-safe info
 * popup shows messages coloured by severity along the bottom of the window.
 */
using RenriRix.Config;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Extensions;
using RenriRix.Handlers;
using RenriRix.Utils;
using RenriRix.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RenriRix.ViewModels
{
    /// <summary>
    /// Navigation comes from the base class, which receives the navigation service of the view's
    /// active container.
    /// </summary>
    public class MainWindowViewModel : ViewModelWithNavigationBase
    {
        #region Properties
        /// <summary>
        /// Both this flag and the grid visibility read the static initial value, so they agree when
        /// an instance is created.
        /// </summary>
        public bool WindowButtonsMaximized { get; set; } = WindowButtonsMaximizedInitialValue;

        public Visibility AdditionalButtonsGridVisibility { get; set; } = WindowButtonsMaximizedInitialValue
            ? Visibility.Visible
            : Visibility.Collapsed;

        /// <summary>
        /// Hiding is the fallback, so a close with no explicit request only hides the window.
        /// </summary>
        private static ClosingActionType defaultWindowClosingAction = ClosingActionType.HIDE;
        private ClosingActionType nextClosingAction = defaultWindowClosingAction;

        /// <summary>
        /// Filled on first use by RaiseCanExecuteChangedForAllCommands and reused after that.
        /// </summary>
        private List<RelayCommand> relayCommands;

        /// <summary>
        /// Reading this consumes the pending action: it returns the stored value and resets it to
        /// the default. For example, after SetNextClosingAction(CLOSE) the next Closing event
        /// closes the window, and any later one falls back to HIDE.
        /// </summary>
        private ClosingActionType WindowClosingAction
        {
            get
            {
                var returnValue = nextClosingAction;
                ClearNextClosingAction();
                return returnValue;
            }
        }

        /// <summary>
        /// Read only by instance field initialisers, so changing it affects only view models
        /// created afterwards.
        /// </summary>
        public static bool WindowButtonsMaximizedInitialValue = true;
        #endregion

        #region Dispatcher | View
        internal void SetNextClosingAction(ClosingActionType action) => nextClosingAction = action;
        internal void ClearNextClosingAction() => nextClosingAction = defaultWindowClosingAction;
        private MainWindowView View { get; set; }
        private SettingsView SettingsView { get; set; }
        /// <summary>
        /// Null until a settings page has been registered through SetOrAddView.
        /// </summary>
        private SettingsViewModel SettingsViewModel => SettingsView?.ViewModel;
        private WebBrowserView BrowserView { get; set; }

        public static string WindowMaximizeButtonsTooltip => Resources.WindowShowButtons;
        public static string WindowMinimizeButtonsTooltip => Resources.WindowHideButtons;
        public static string WindowSettingsTooltip => Resources.WindowSettings;
        public static string WindowBackTooltip => Resources.WindowBack;
        public static string WindowAboutTooltip => Resources.WindowAbout;
        public static string WindowHelpTooltip => Resources.WindowHelp;
        #endregion

        /// <summary>
        /// The view must be non-null, because Closing is subscribed without a check. A null
        /// navigation service only skips the Navigated subscription.
        /// </summary>
        public MainWindowViewModel(Dispatcher dispatcher, MainWindowView view)
            : base(dispatcher, view?.ActiveViewContrainer?.NavigationService)
        {
            View = view;
            if (Navigator != null) { Navigator.Navigated += NavigatorOnNavigated; }

            // Buttons
            MaximizeButtonsCommand = new RelayCommand(MaximizeButtonsCanExecute, MaximizeButtonsExecute);
            MinimizeButtonsCommand = new RelayCommand(MinimizeButtonsCanExecute, MinimizeButtonsExecute);
            BackCommand = new RelayCommand(BackCanExecute, BackExecute);
            SettingsCommand = new RelayCommand(SettingsCanExecute, SettingsExecute);
            AboutCommand = new RelayCommand(AboutCanExecute, AboutExecute);
            HelpCommand = new RelayCommand(HelpCanExecute, HelpExecute);

            // Window Events
            if (Application.Current != null)
            {
                // Application.Current is null when no WPF Application object exists; in that case
                // the process-exit event is used instead.
                Application.Current.Exit += OnExit;
            }
            else
            {
                AppDomain.CurrentDomain.ProcessExit += CurrentDomainOnProcessExit;
            }

            View.Closing += WindowOnClosing;
        }

        /// <summary>
        /// A navigation changes CanGoBack and ActiveViewKey, so every command's CanExecute is
        /// queried again.
        /// </summary>
        private void NavigatorOnNavigated(object sender, NavigationEventArgs navigationEventArgs)
        {
            RaiseCanExecuteChangedForAllCommands();
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            var key = e.Key;
        }

        /// <summary>
        /// Escape closes only an unhandled key press on a visible, active window whose close button
        /// is enabled and shown. View.Close raises Closing, so with the default action the window
        /// is hidden rather than closed.
        /// </summary>
        private void OnEscDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Handled) { return; }

            if (e.Key == Key.Escape && View.IsVisible && View.IsActive)
            {
                if (!View.IsCloseButtonEnabled) { return; }
                if (!View.ShowCloseButton) { return; }
                View.Close();
            }
        }

        #region Controls

        #region Buttons

        #region Maximize

        /// <summary>
        /// Passing null as the property name tells WPF bindings that every property changed, so all
        /// the visibility properties are read again.
        /// </summary>
        private void MaximizeButtonsExecute(object parameter)
        {
            AdditionalButtonsGridVisibility = Visibility.Visible;
            WindowButtonsMaximized = true;
            OnPropertyChanged(null);
            RaiseCanExecuteChangedForAllCommands();
        }

        private bool MaximizeButtonsCanExecute(object parameter)
        {
            return !WindowButtonsMaximized;
        }

        public RelayCommand MaximizeButtonsCommand { get; }

        public Visibility WindowAboutButtonVisibility => Visibility.Visible;

        /// <summary>
        /// Each known view is mapped to a help URL key; any other view hides the button. The button
        /// is shown only when the configured URL for that key parses as a Uri. Exceptions are
        /// logged and the button stays collapsed. Example: ActiveViewKey "Settings" selects
        /// DalneNexSettingsHelp.
        /// </summary>
        public Visibility WindowHelpButtonVisibility
        {
            get
            {
                try
                {
                    var helpUrlKey = DalneNexUrl.DalneNexHelp;
                    if (ActiveViewKey == AppView.WebBrowser.ToString())
                    {
                        helpUrlKey = DalneNexUrl.DalneNexHelp;
                    }
                    else if (ActiveViewKey == AppView.Settings.ToString())
                    {
                        helpUrlKey = DalneNexUrl.DalneNexSettingsHelp;
                    }
                    else if (ActiveViewKey == AppView.MultiInsert.ToString())
                    {
                        helpUrlKey = DalneNexUrl.DalneNexMultiInsertHelp;
                    }
                    else if (ActiveViewKey == AppView.TalleLorHelp.ToString())
                    {
                        helpUrlKey = DalneNexUrl.TalleLorHelp;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }

                    if (Uri.TryCreate(ConfigManager.Endpoint.GetUrl(helpUrlKey), UriKind.RelativeOrAbsolute, out Uri url))
                    {
                        return Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.LogError(ex);
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only when ShowSettingsButton holds: feature enabled, settings initialised and a
        /// view other than Settings or MultiInsert active.
        /// </summary>
        public Visibility WindowSettingsButtonVisibility => ShowSettingsButton ? Visibility.Visible : Visibility.Collapsed;
        public Visibility WindowBackButtonVisibility => CanGoBack ? Visibility.Visible : Visibility.Collapsed;
        public Visibility MaximizeWindowButtonsVisibility => WindowButtonsMaximized ? Visibility.Collapsed : Visibility.Visible;
        #endregion

        #region Minimize

        /// <summary>
        /// Only the flag is cleared here; AdditionalButtonsGridVisibility keeps its value, and the
        /// refresh updates the bound visibilities.
        /// </summary>
        private void MinimizeButtonsExecute(object parameter)
        {
            WindowButtonsMaximized = false;
            OnPropertyChanged(null);
            RaiseCanExecuteChangedForAllCommands();
        }

        private bool MinimizeButtonsCanExecute(object parameter)
        {
            return WindowButtonsMaximized;
        }

        public RelayCommand MinimizeButtonsCommand { get; }
        public Visibility MinimizeWindowButtonsVisibility => WindowButtonsMaximized ? Visibility.Visible : Visibility.Collapsed;
        #endregion

        #region Back

        /// <summary>
        /// Like the other button actions, this does nothing while the extra buttons are hidden,
        /// even though CanExecute does not check that flag.
        /// </summary>
        private void BackExecute(object parameter)
        {
            if (!WindowButtonsMaximized) { return; }

            NavigateBackward();
            RaiseCanExecuteChangedForAllCommands();
        }

        private bool BackCanExecute(object parameter)
        {
            return CanGoBack;
        }

        public RelayCommand BackCommand { get; }
        #endregion

        #region Settings

        /// <summary>
        /// Off whenever configuration fallback values are in use; otherwise the named feature must
        /// exist and be both enabled and visible.
        /// </summary>
        private bool SettingsFeatureIsEnabled
        {
            get
            {
                if (ConfigManager.Loader.UseConfigFallbackValues) { return false; }
                FeatureData featureData = ConfigManager.Feature.GetFeature("DalneNexSettingsBeta");
                return featureData != null && featureData.IsEnabled && featureData.IsVisible;
            }
        }

        /// <summary>
        /// True once the settings menu singleton exists.
        /// </summary>
        private bool SettingsInitialzied => SettingsMenuManager.Instance != null;

        private bool ShowSettingsButton => SettingsFeatureIsEnabled && SettingsInitialzied && ActiveViewKey != AppView.Settings.ToString() && ActiveViewKey != AppView.MultiInsert.ToString();

        /// <summary>
        /// The settings page is first set to its Proxy sub-view, so opening settings always starts
        /// there. SettingsViewModel is null if no settings page was registered, and then only the
        /// outer navigation runs.
        /// </summary>
        private void SettingsExecute(object parameter)
        {
            if (!WindowButtonsMaximized) { return; }

            SettingsViewModel?.Navigate(SettingsSubView.Proxy, false, false);
            this.TryNavigate(AppView.Settings, true);
        }

        private bool SettingsCanExecute(object parameter)
        {
            return true;
        }

        public RelayCommand SettingsCommand { get; }
        #endregion

        #region About
        /// <summary>
        /// A failure while showing the about dialog goes to ErrorHandler.HandleError instead of
        /// escaping the command.
        /// </summary>
        private void AboutExecute(object parameter)
        {
            if (!WindowButtonsMaximized) { return; }

            try
            {
                AboutBoxManager.ShowAboutDialogFromFrame();
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, true, MessageViewMethod.DefaultForLevel);
            }
        }

        private bool AboutCanExecute(object parameter)
        {
            return true;
        }

        public RelayCommand AboutCommand { get; }

        #endregion

        #region Help

        /// <summary>
        /// The no-network case is raised as an exception, so it reaches the user through the same
        /// catch and HandleError path as any other failure.
        /// </summary>
        private void HelpExecute(object parameter)
        {
            if (!WindowButtonsMaximized) { return; }

            try
            {
                if (!InternetUtils.HasNetworkConnection())
                {
                    throw Factories.GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.WarningNoInternet, null);
                }
                string url;
                // Settings and MultiInsert use fixed help keys. Every other view uses the help URL
                // of the browser's current feature, or null when no feature key is set.
                if (ActiveViewKey == AppView.Settings.ToString())
                {
                    url = ConfigManager.Endpoint.GetUrl(DalneNexUrl.DalneNexSettingsHelp.ToString());
                }
                else if (ActiveViewKey == AppView.MultiInsert.ToString())
                {
                    url = ConfigManager.Endpoint.GetUrl(DalneNexUrl.DalneNexMultiInsertHelp.ToString());
                }
                else
                {
                    var featureKey = BrowserManager.Instance.CurrentFeatureKey;

                    url = !string.IsNullOrEmpty(featureKey)
                        ? ConfigManager.Endpoint.GetFeatureHelpUrl(featureKey)
                        : null;
                }

                // An empty or null URL falls back to the default help URL. Example: a WebBrowser
                // view with an empty feature key opens the default help page.
                url = string.IsNullOrEmpty(url) ? ConfigManager.Endpoint.GetDefaultHelpUrl() : url;
                WebBrowserUtils.TryLaunchInDefaultBrowser(url, ControllerFeatureHandler.ControllerHelpFeature);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, true, MessageViewMethod.DefaultForLevel);
            }
        }

        private bool HelpCanExecute(object parameter)
        {
            return true;
        }

        public RelayCommand HelpCommand { get; }
        #endregion
        #endregion
        #endregion

        #region Events

        #region Window

        /// <summary>
        /// The closing action is consumed before the switch, so every close resets it to HIDE.
        /// KEEPOPEN and HIDE cancel the close; CLOSE lets it proceed; any other value throws.
        /// </summary>
        private void WindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            var closingAction = WindowClosingAction;
            ErrorHandler.LogError($"Connect main window is closing (closing action type = {closingAction}).", ErrorLevel.INFO);
            switch (closingAction)
            {
                case ClosingActionType.KEEPOPEN:
                    ErrorHandler.LogError($"Keeping main window open.", ErrorLevel.INFO);
                    {
                        cancelEventArgs.Cancel = true;
                        // Hiding and then showing the window again keeps it open after the
                        // cancelled close.
                        View.Window.Hide();
                        View.Window.Show();
                        break;
                    }
                case ClosingActionType.HIDE:
                    ErrorHandler.LogError($"Hiding main window.", ErrorLevel.INFO);
                    {
                        cancelEventArgs.Cancel = true;
                        View.Window.Hide();
                        break;
                    }
                case ClosingActionType.CLOSE:
                    ErrorHandler.LogError($"Closing main window.", ErrorLevel.INFO);
                    {
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Parents the window to the process main window. A failure is logged as a warning and not
        /// rethrown, so callers continue without an owner.
        /// </summary>
        internal void TryInitOwner()
        {
            try
            {
                ErrorHandler.LogError("Attempting to set parent for Connect's main window.", ErrorLevel.INFO);
                WindowUtil.SetParentWindowHandle(View, WindowUtil.GetProcessMainWindow());
                ErrorHandler.LogError("Main window parent set successful.", ErrorLevel.INFO);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError($"Failed to initialize the owner of the window. {ex}", ErrorLevel.WARNING);
            }
        }

        /// <summary>
        /// Mirrors TryInitOwner: failures are logged as warnings only.
        /// </summary>
        internal void TryClearOwner()
        {
            try
            {
                ErrorHandler.LogError("Attempting to clear parent for Connect's main window.", ErrorLevel.INFO);
                WindowUtil.ClearParentWindowHandle(View);
                ErrorHandler.LogError("Main window parent cleared successfully.", ErrorLevel.INFO);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError($"Failed to clear the owner of the window. {ex}", ErrorLevel.WARNING);
            }
        }
        #endregion

        public void SetOrAddView(AppView key, Page view) => SetOrAddView(key.ToString(), view);

        /// <summary>
        /// After registering with the base, typed references are kept for the browser and settings
        /// pages. The `as` cast stores null when the page is not of the expected type.
        /// </summary>
        public override void SetOrAddView(string key, Page view)
        {
            base.SetOrAddView(key, view);
            if (key == AppView.WebBrowser.ToString())
            {
                BrowserView = view as WebBrowserView;
            }
            else if (key == AppView.Settings.ToString())
            {
                SettingsView = view as SettingsView;
            }
        }

        private static void CurrentDomainOnProcessExit(object sender, EventArgs eventArgs)
        {
            // Do Nothing
        }

        private static void OnExit(object sender, ExitEventArgs exitEventArgs)
        {
            // Do Nothing
        }
        #endregion

        #region Info Label
        /// <summary>
        /// Serialises updates to the label's colour, content and popup placement.
        /// </summary>
        private readonly object lockShowMessage = new object();

        public void ShowMessage(string msg, ErrorLevel lvl = ErrorLevel.INFO)
        {
            // Runs on the dispatcher thread so that callers on any thread can update the label;
            // the lock is taken there, so concurrent callers apply their message, colour and
            // placement one at a time, and a worker never holds it while it waits for the UI thread.
            Dispatcher.Invoke(() =>
            {
                lock (lockShowMessage)
                {
                    // Each severity has its own background. An unknown level throws inside Invoke,
                    // and Dispatcher.Invoke rethrows it to the caller.
                    switch (lvl)
                    {
                        case ErrorLevel.FATAL:
                            View.InfoLabel.Background = Brushes.Red;
                            break;
                        case ErrorLevel.ERROR:
                            View.InfoLabel.Background = Brushes.LightCoral;
                            break;
                        case ErrorLevel.WARNING:
                            View.InfoLabel.Background = Brushes.Orange;
                            break;
                        case ErrorLevel.INFO:
                            View.InfoLabel.Background = Brushes.LightBlue;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(lvl), lvl, null);
                    }

                    View.InfoLabel.Content = msg;
                    // The label spans the full window width.
                    View.InfoLabel.Width = View.Window.ActualWidth;
                    // Places a strip of label height that ends 30 units above the window's bottom
                    // edge. Example: ActualHeight 600 and label Height 24 give a top of 546.
                    View.InfoPopup.PlacementRectangle = new Rect(
                        new Point(0, View.Window.ActualHeight - 30 - View.InfoLabel.Height),
                        new Size(View.Window.ActualWidth, View.InfoLabel.Height));
                    // The popup opens only while the view is visible; otherwise this closes it.
                    View.InfoPopup.IsOpen = View.IsVisible;
                }
            });
        }
        #endregion

        /// <summary>
        /// Collects the values of all public properties typed RelayCommand on the runtime type.
        /// Nulls are dropped, so it must run after the constructor has assigned the commands.
        /// </summary>
        private List<RelayCommand> GetRelayCommands()
        {
            return GetType().GetProperties().Where(p => p.PropertyType == typeof(RelayCommand)).ToList()
                .ConvertAll(p => p.GetValue(this) as RelayCommand).Where(p => p != null).ToList();
        }

        /// <summary>
        /// The list is built only once, so a RelayCommand property added or replaced later is not
        /// refreshed.
        /// </summary>
        private void RaiseCanExecuteChangedForAllCommands()
        {
            if (relayCommands == null)
            {
                relayCommands = GetRelayCommands();
            }
            foreach (var command in relayCommands)
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}

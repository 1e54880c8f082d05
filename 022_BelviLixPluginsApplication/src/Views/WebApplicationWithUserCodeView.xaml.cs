/*
 * Hosts a Windows Forms WebBrowser inside the WPF window and opens the view model's address with a
 * form-urlencoded POST body. The user then enters a user code. Continue closes with DialogResult
 * true only when UserCode is non-empty. Closing by any route first navigates to the logout
 * address, if one is set. A timer re-queries command availability every two seconds. ResetPassword
 * is raised when the first page the browser lands on is a Login.aspx page.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BelviLix.Plugins.Application.ViewModels;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for WebApplicationWithUserCodeView.xaml
    /// </summary>
    public partial class WebApplicationWithUserCodeView
    {
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.WebBrowser webBrowser;
        private bool navigatedToOpenPage = false;

        /// <summary>
        /// The parameter is typed as Object but is used as a DeviceWebApplicationViewModel. Any
        /// failure in the try block, including a view model of another type, surfaces as an
        /// ApplicationException that carries only the original message.
        /// </summary>
        public WebApplicationWithUserCodeView(Object webApplicationWithUserCodeViewModel)
        {
            this.DataContext = webApplicationWithUserCodeViewModel;
            this.InitializeComponent();
            this.timer = new System.Windows.Forms.Timer();
            // Every 2000 ms the Tick handler asks WPF to re-evaluate command CanExecute states.
            this.timer.Interval = 2000; // mSec
            this.timer.Tick += new System.EventHandler(TimerEvent);
            this.timer.Enabled = true;
            try
            {
                this.webBrowser = new System.Windows.Forms.WebBrowser();
                // Script error dialogs from the loaded page are suppressed.
                this.webBrowser.ScriptErrorsSuppressed = true;
                this.FormHost.Child = this.webBrowser;
                this.webBrowser.Navigated += WebBrowser_Navigated;
                var viewModel = webApplicationWithUserCodeViewModel as DeviceWebApplicationViewModel;
                // The POST body comes from GetPostData, sent with an explicit form-urlencoded
                // Content-Type header.
                this.webBrowser.Navigate(new Uri(viewModel.Address), string.Empty, viewModel.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
            }
            catch (Exception exc)
            {
                throw new ApplicationException(exc.Message);
            }

        }

        public bool ResetPassword { get; set; }


        protected void WebBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            // Only the first completed navigation is inspected. Later ones, including the logout,
            // do not change ResetPassword.
            if (!this.navigatedToOpenPage)
            {
                this.navigatedToOpenPage = true;

                // A path containing Login.aspx counts as landing on the login page.
                if (e.Url.AbsolutePath.Contains("Login.aspx"))
                {
                    this.ResetPassword = true;
                }
            }
        }

        protected void Continue_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as DeviceWebApplicationViewModel;
            // A missing view model or an empty UserCode keeps the window open with a prompt.
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.UserCode))
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("Please give first user code.");
            }
        }

        protected void CancelB_Click(object sender, RoutedEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false.
            this.Close();
        }

        protected void Window_Closing(object sender, CancelEventArgs e)
        {
            // The logout runs on every close, including after Continue. Afterwards the timer is
            // stopped and both references are dropped.
            LogOut();
            if (timer != null)
            {
                timer.Enabled = false;
                timer = null;
            }

            if (webBrowser != null)
            {
                webBrowser = null;
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF re-query CanExecute on commands, so buttons bound
        /// to commands update without user input.
        /// </summary>
        private static void TimerEvent(object source, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private void LogOut()
        {
            var viewModel = this.DataContext as DeviceWebApplicationViewModel;
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.LogOutAddress))
            {
                // The logout request reuses the same POST data as the first navigation.
                this.webBrowser.Navigate(new Uri(viewModel.LogOutAddress), string.Empty, viewModel.GetPostData(), "Content-Type: application/x-www-form-urlencoded");
            }
        }
    }
}

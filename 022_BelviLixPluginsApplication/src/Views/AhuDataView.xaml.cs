/*
 * Hosts a view whose hyperlinks open through Process.Start, and shows a message box instead of
 * letting a failed launch escape the handler.
 */
using System.Diagnostics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BelviLix.Plugins.Application.Views
{
    public partial class AhuDataView : UserControl
    {
        public AhuDataView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Handled is set only when the start does not throw, so a failure leaves the
                // navigation request unhandled and shows the message instead.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Cannot open the link.");
            }
        }
    }
}

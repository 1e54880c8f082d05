/*
 * Hosts the dialog for inserting an air device package: the view model is bound as DataContext and
 * must pass its Validate method before the dialog closes with a true result. Numeric text boxes
 * are kept to digits, and a box that is emptied or given a non-digit is reset to 0.
 */
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for InsertAirDevicePackageView.xaml
    /// </summary>
    public partial class InsertAirDevicePackageView : Window
    {
        const int DefaultValue = 0;

        private AirDevicePackageViewModel viewModel;
        private CustomerData customerData;

        public InsertAirDevicePackageView(AirDevicePackageViewModel viewModel, CustomerData customerData)
        {
            DataContext = viewModel;
            this.viewModel = viewModel;
            InitializeComponent();
            this.customerData = customerData;
        }

        private void InsertClick(object sender, RoutedEventArgs e)
        {
            var resultMessage = string.Empty;
            // On failure Validate fills resultMessage; the dialog stays open and shows that
            // message with the application name and version as caption.
            if (viewModel.Validate(ref resultMessage))
            {
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show(resultMessage, customerData.GetApplicationNameVersion());
            }
        }

        private void NumericValuePreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            // [^0-9]+ matches any non-digit, so typing "a" into a box holding "123" rejects the
            // key and resets the box to "0" rather than keeping 123.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                var senderTextBoxValue = sender as TextBox;
                senderTextBoxValue.Text = DefaultValue.ToString();
            }
        }


        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NumericValueTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox senderTextBox = sender as TextBox;
            // Deleting the last digit writes "0"; that raises TextChanged again, which stops
            // because the text is no longer empty.
            if (senderTextBox.Text == string.Empty)
            {
                senderTextBox.Text = DefaultValue.ToString();
            }
        }
    }
}

/*
 * Shows one fan variant's details: the constructor builds its own view model from the variant and
 * customer data, feeds its additional parameters straight to the list, and OK just closes the
 * window.
 */
#region UsingDirectives
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Media3D;

using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Application.ViewModels;
#endregion 
namespace BelviLix.Plugins.Application.Views
{
    public partial class AxialFanView : Window
    {
        public AxialFanView(AirDeviceVariant fan, CustomerData customerData)
        {
            InitializeComponent();           

            AxialFanViewModel viewModel = new AxialFanViewModel(fan, customerData);
            this.DataContext = viewModel;

            AdditionalParams.ItemsSource = viewModel.AdditionalParameters;
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

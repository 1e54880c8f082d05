/*
 * Lists products that failed and lets the user choose: Continue closes with DialogResult true,
 * Cancel with false, and the caller acts on that value. The title appends the application name
 * from the static customer data.
 */
#region UsingDirectives
using System.Collections.Generic;
using System.Windows;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models;
#endregion

namespace BelviLix.Plugins.Application.Views
{
    public partial class FailedProductsView
    {
        public FailedProductsView(List<FailedProduct> failedProducts)
        {
            InitializeComponent();
            Title = Title + " - " + CustomerData.CustomerSpecificData.ApplicationName;
            ProductsList.ItemsSource = failedProducts;
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

/*
 * Code-behind for a modal dialog that lists several products for insertion and lets the user
 * confirm or cancel. The constructor takes the view model, binds the product list, builds the
 * title, narrows the window by the width of each column the view model hides, and enables or hides
 * the bulk symbol and default-system buttons. Clicking Insert runs ValidateUserInputs over all
 * products and sets DialogResult only when every product passes. The default-systems button opens
 * a nested dialog whose choices are copied back into the view model. Temporary PNG paths held in
 * symbolImageTempPaths are deleted when the window closes.
 */
using BelviLix.Plugins.Application.Converters;
using BelviLix.Plugins.Application.Properties;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// Interaction logic for InsertProductsView.xaml
    /// </summary>
    public partial class InsertProductsView : Window
    {
        private Dictionary<int, string> symbolGroups = new Dictionary<int, string>();
        /// <summary>
        /// DeleteTempPngFiles removes the files listed here once the window has closed.
        /// </summary>
        private List<string> symbolImageTempPaths = new List<string>();

        public InsertProductsView(InsertProductsViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so the XAML bindings find the view
            // model as soon as they are created.
            DataContext = viewModel;
            InitializeComponent();
            // The product grid reads ProductModels directly rather than through a binding.
            ProductList.ItemsSource = viewModel.ProductModels;

            // Set the dialog title
            var titleText = viewModel.Products.Count > 1 ? Properties.Resources.InsertProductsViewTitleText : Properties.Resources.InsertText;
            var appVersion = CustomerSpecificData.PluginAppVersion;
            // When there is no plugin version, the version part is empty, so the title then holds
            // two spaces between the name and the dash.
            var versionString = appVersion == null ? string.Empty : appVersion.ToStringType(".", 1);
            this.Title = CustomerSpecificData.ApplicationName + " " + versionString + " - " + titleText;

            // This holds the summed widths of the hidden columns and is taken off the window's
            // initial width, so each hidden column removes its own width from the dialog. For
            // example, hiding only the update-product columns and the user code column gives 210 +
            // 110 = 320 device-independent pixels less.
            var widthStep = 0.0;

            // Set the window width based on the dialog's visible columns
            if (!viewModel.ViewConfig.ShowUpdateProductColumns)
            {
                // The update-product columns together account for 210.
                widthStep += 210;
            }

            if (!viewModel.VisibilitySpaceColumn)
            {
                widthStep += InsertProductsViewModel.SPACE_COLUMN_WIDTH;
            }

            if (!viewModel.VisibilityHeatingSupplySystemColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.VisibilityCoolingSupplySystemColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.VisibilityHeatingPowerColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.VisibilityCoolingPowerColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.VisibilityHeatingReturnSystemColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.VisibilityCoolingReturnSystemColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.ViewConfig.ShowUserCodeColumn)
            {
                widthStep += 110;
            }

            if (!viewModel.ViewConfig.ShowOperationColumn)
            {
                widthStep += InsertProductsViewModel.OPERATION_COLUMN_WIDTH;
            }

            if (!viewModel.ViewConfig.ShowSymbolSelection)
            {
                widthStep += InsertProductsViewModel.SYMBOL_COLUMN_WIDTH;
            }

            if (!viewModel.ViewConfig.ShowAirflowArrowSelection)
            {
                widthStep += InsertProductsViewModel.SYMBOL_COLUMN_WIDTH;
            }

            // A wider variant column subtracts 170 from the step, so with nothing else hidden the
            // window grows by 170 instead of shrinking.
            if (viewModel.VariantColumnWidth == InsertProductsViewModel.VARIANT_COLUMN_WIDER_WIDTH)
            {
                widthStep -= 170;
            }

            // Reduce the window width
            this.Width -= widthStep;

            Icon = BitmapToImageSource.Convert(Properties.Resources.belvilixLogo);

            if (viewModel.ViewConfig.ShowSymbolSelection)
            {
                // The bulk button is enabled only if at least one product allows symbol selection;
                // List.Exists returns false for an empty list, which leaves the button disabled.
                SymbolForAllButton.IsEnabled = viewModel.ProductModels.Exists(prod => prod.ArrowSymbolButtonEnabled);
            }
            else
            {
                SymbolForAllButton.Visibility = Visibility.Hidden;
                DefaultSystemsAllButton.Visibility = Visibility.Hidden;
            }

            if (viewModel.ViewConfig.ShowAirflowArrowSelection)
            {
                SymbolArrowAllButton.IsEnabled = viewModel.ProductModels.Exists(prod => prod.ArrowSymbolButtonEnabled);
            }
            else
            {
                SymbolArrowAllButton.Visibility = Visibility.Hidden;
            }

            // This line sets the final visibility of the default-systems button and overrides the
            // hiding done above when symbol selection is off.
            DefaultSystemsAllButton.Visibility = viewModel.ViewConfig.ShowDefaultSystemButton ? Visibility.Visible : Visibility.Hidden;
        }

        private void Insert_Click(object sender, RoutedEventArgs e)
        {
            // Validation shows its own message box, so an invalid product just keeps the dialog
            // open for correction.
            if (!ValidateUserInputs())
            {
                return;
            }

            // Setting DialogResult to true lets the caller of ShowDialog tell an insert apart from
            // a cancel.
            DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false to the caller.
            this.Close();
        }

        private void DeleteTempPngFiles()
        {
            try
            {
                // A delete that throws stops the loop, so any later paths in the list stay on
                // disk; the error is only shown and is not rethrown.
                foreach (var filePath in symbolImageTempPaths)
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Check that every product has been configured according to the selected application.
        /// </summary>
        /// <returns></returns>
        private bool ValidateUserInputs()
        {
            // Products are checked in list order. The first rule that fails shows its message and
            // returns false, so the user sees one problem at a time.
            var viewModel = (InsertProductsViewModel)DataContext;

            foreach (var prod in viewModel.ProductModels)
            {
                // On AutoCAD, a user code and the required system selections must be present.
                // Otherwise, only the temperature order between the supply and return systems is
                // checked.
                if (viewModel.IsAutoCad)
                {
                    // Check that all products have user codes
                    if (string.IsNullOrEmpty(prod.UserCode))
                    {
                        MessageBox.Show("User code must be set for all products.", CustomerSpecificData.ApplicationName);
                        return false;
                    }

                    // A missing ventilation system fails only when that product's system combo box
                    // is enabled.
                    if (prod.SelectedSystem == null && prod.SystemsComboEnabled)
                    {
                        MessageBox.Show("Ventilation system must be selected for all products.", CustomerSpecificData.ApplicationName);
                        return false;
                    }

                    if (prod.IsCoolingDevice && prod.SelectedCoolingSystem == null)
                    {
                        MessageBox.Show("Cooling system must be selected for climate beams with cooling function.", CustomerSpecificData.ApplicationName);
                        return false;
                    }

                    if (prod.IsHeatingDevice && prod.SelectedHeatingSystem == null)
                    {
                        MessageBox.Show("Heating system must be selected for climate beams with heating function..", CustomerSpecificData.ApplicationName);
                        return false;
                    }
                }
                else
                {
                    // Check if the cooling supply temperature is lower than the return temperature
                    if (prod.IsCoolingDevice)
                    {
                        var coolingSysTemp = prod.SelectedCoolingSystem?.Temp1;
                        var coolingSysRetTemp = prod.SelectedCoolingRetSystem?.Temp1;
                        // Both temperatures are nullable, and a lifted comparison with a null
                        // operand is false, so this check passes if either system is unselected.
                        // For example, supply 16 with return 14 fails, while 14 with 16 passes.
                        if (coolingSysTemp >= coolingSysRetTemp)
                        {
                            MessageBox.Show("Cooling supply system temperature must be smaller than return system temperature.", CustomerSpecificData.ApplicationName);
                            return false;
                        }
                    }

                    // Check if the heating supply temperature is greater than the return temperature
                    if (prod.IsHeatingDevice)
                    {
                        var heatingSysTemp = prod.SelectedHeatingSystem?.Temp1;
                        var heatingSysRetTemp = prod.SelectedHeatingRetSystem?.Temp1;
                        // The same null rule applies as in the cooling check; supply 40 with
                        // return 45 fails, while 45 with 40 passes.
                        if (heatingSysTemp <= heatingSysRetTemp)
                        {
                            MessageBox.Show("Heating supply system temperature must be higher than return system temperature.", CustomerSpecificData.ApplicationName);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Select a symbol for all products
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymbolForAllButtonClick(object sender, RoutedEventArgs e)
        {
            SelectSymbolForAll(false);
        }

        private void SelectSymbolForAll(bool arrowSymbol)
        {
        }

        /// <summary>
        /// Open symbol selection view for product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymbolButtonClick(object sender, RoutedEventArgs e)
        {
            OpenSymbolSelectionView(sender, false);
        }

        /// <summary>
        /// Open arrow symbol selection view for product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArrowSymbolButtonClick(object sender, RoutedEventArgs e)
        {
            OpenSymbolSelectionView(sender, true);
        }

        /// <summary>
        /// Open default system selection view
        /// </summary>
        private void DefaultSystemsAllButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (InsertProductsViewModel)DataContext;
            var defaultSystemSelectionViewModel = new DefaultSystemSelectionViewModel(viewModel);
            // The nested dialog gets its own view model built from this one. Its selections are
            // applied to the products only when ShowDialog returns true.
            var view = new DefaultSystemSelectionView(defaultSystemSelectionViewModel);

            var result = view.ShowDialog();
            if (result == true)
            {
                viewModel.SetSelectedDefaultValuesToProducts(defaultSystemSelectionViewModel);
            }
        }

        private void OpenSymbolSelectionView(object sender, bool arrowSelection)
        {          
        }

        // Set image source
        private void SetImageSource(string pngFilePath, Image symbolImage)
        {
            try
            {
                // The file is copied into memory so the file stream can close at the end of the
                // using block, while the bitmap keeps reading from the in-memory copy.
                var memStream = new MemoryStream();

                using (var fileStream = new FileStream(pngFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    fileStream.CopyTo(memStream);
                    // CopyTo leaves the position at the end of the stream, so it must be rewound
                    // before the bitmap reads it; otherwise the bitmap would see no data.
                    memStream.Position = 0;

                    var bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    bitmap.StreamSource = memStream;
                    bitmap.EndInit();

                    symbolImage.Source = bitmap;
                }
            }
            catch (Exception ex)
            {
                // Any read or decode error is reported, and the image keeps its previous source.
                MessageBox.Show(ex.Message, CustomerSpecificData.ApplicationName);
            }
        }

        /// <summary>
        /// Walks the visual tree depth first and lazily, yielding each element of type T before its
        /// own descendants. Children of non-matching elements are still searched, and depObj itself
        /// is never returned.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                foreach (T childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Select an arrow symbol for all products
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymbolArrowAllButtonClick(object sender, RoutedEventArgs e)
        {
            SelectSymbolForAll(true);
        }

        /// <summary>
        /// Closed fires however the window ends, whether by Insert, Cancel or the title bar, so
        /// temporary images are removed in every case.
        /// </summary>
        private void WindowClosed(object sender, EventArgs e)
        {
            DeleteTempPngFiles();
        }
    }
}

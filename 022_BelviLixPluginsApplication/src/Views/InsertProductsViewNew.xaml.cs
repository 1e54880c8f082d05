/*
 * Shows a dialog for reviewing and inserting one or more products, bound to an
 * InsertProductsViewModelNew that holds the product models. The constructor preselects the first
 * product, builds the title and grows or shrinks the window based on product count and which
 * option groups apply. Selection changes in the list are copied into each model's IsSelected flag
 * before the view model reloads values for that selection. Insert runs a per-product validation
 * that differs between AutoCAD and Revit and closes with DialogResult true only when every product
 * passes, while closing the window removes any recorded temporary PNG files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Ventilation;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;


namespace BelviLix.Plugins.Application.Views
{
   public partial class InsertProductsViewNew : Window
   {
      /// <summary>
      /// Same instance as the DataContext; handlers use it to reach the product models and
      /// validation flags.
      /// </summary>
      private InsertProductsViewModelNew vm;

      public InsertProductsViewNew(InsertProductsViewModelNew viewModel)
      {
         DataContext = viewModel;

         // Marking the first model selected before InitializeComponent means bindings built from
         // the XAML already see a selection.
         if (viewModel.ProductModels.Count > 0)
            viewModel.ProductModels[0].IsSelected = true;

         vm = viewModel;
         InitializeComponent();

         // Uses Products, not ProductModels, to choose between the multi-product title text and
         // the single insert text.
         var pluginLoadTextType = viewModel.Products.Count > 1 ? Properties.Resources.InsertProductsViewTitleText : Properties.Resources.InsertText;
         var appVersion = CustomerSpecificData.PluginAppVersion;
         var appVersionString = appVersion == null ? string.Empty : appVersion.ToStringType(".", 1);
         this.Title = $"{CustomerSpecificData.ApplicationName} {appVersionString} - {pluginLoadTextType}";

         ProductList.ItemsSource = viewModel.ProductModels;

         if (viewModel.ProductModels.Count > 0)
            ProductList.SelectedIndex = 0;

         // Window grows by 140 for 2–5 products and by 280 for 6 or more; a single product keeps
         // the XAML height and the select-all button stays in its XAML state.
         if (viewModel.ProductModels.Count > 1 && viewModel.ProductModels.Count <= 5)
         {
            this.Height += 140;
            SelectAllButton.Visibility = Visibility.Visible;
         }
         else if (viewModel.ProductModels.Count > 5)
         {
            this.Height += 280;
            SelectAllButton.Visibility = Visibility.Visible;
         }

         // The power group is kept only if at least one product's Class is CoolingBeamType or
         // FancoilUnitType.
         if (!viewModel.Products.Exists(prod => (prod.Class == "CoolingBeamType" || prod.Class == "FancoilUnitType")))
            PowerGroup.Visibility = Visibility.Collapsed;

         if (!viewModel.ViewConfig.ShowSymbolSelection)
         {
            SymbolsGroup.Visibility = Visibility.Collapsed;

            // Only collapse the window if the Power group is already collapsed
            if (PowerGroup.Visibility == Visibility.Collapsed)
               this.Height -= 150;
         }

         // MinHeight gains 175 whenever either option group remains visible, so the window cannot
         // be shrunk over those controls.
         if (this.SymbolsGroup.Visibility == Visibility.Visible || this.PowerGroup.Visibility == Visibility.Visible)
         {
            this.MinHeight += 175;
         }
      }

      private void ProductList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Clearing every flag first keeps IsSelected in step with the list when items are
         // deselected, since SelectedItems only lists the current selection.
         vm.ProductModels.ForEach(model =>
         {
            model.IsSelected = false;
         });

         foreach (var productModel in ProductList.SelectedItems)
         {
            ((ProductModelNew)productModel).IsSelected = true;
         }

         // Runs after the flags are updated so the view model reads the new selection.
         vm.LoadSelectedProductModelValues();

         // Search for selected item's symbol, arrow images
         if (ProductList.SelectedItems.Count == 1)
         {
            var selectedProductModel = (ProductModelNew)ProductList.SelectedItems[0];

            SymbolImage.Source = selectedProductModel.SymbolImage;
            ArrowImage.Source = selectedProductModel.AirflowArrowImage;
         }
         else
         {
            SymbolImage.Source = null;
            ArrowImage.Source = null;
         }
      }

      private void SelectAllButton_OnClick(object sender, RoutedEventArgs e)
      {
         ProductList.SelectAll();
      }

      private Dictionary<int, string> symbolGroups = new Dictionary<int, string>();

      private void OpenSymbolSelectionView(bool arrowSelection)
      {
      }

      private void SetSymbolParametersToProductModels(int selectedGroupId, string modelRfaName, string seriesId, string symbolId, BitmapImage imageSource, byte[] nodeData = null)
      {
      }

      private void SetImageSource(string pngFilePath, Image symbolImage)
      {
         try
         {
            // The file is copied into a memory stream that is left open, so the file handle is
            // released when the using block ends while the bitmap can still read its data.
            var memory = new MemoryStream();
            using (var stream = new FileStream(pngFilePath, FileMode.Open, FileAccess.Read))
            {
               stream.CopyTo(memory);
               memory.Position = 0;

               BitmapImage image = new BitmapImage();
               image.BeginInit();
               image.StreamSource = memory;
               image.EndInit();
               symbolImage.Source = image;
            }
         }
         catch (Exception e)
         {
            // Any read or decode failure is reported in a message box and leaves the image's
            // previous source unchanged.
            MessageBox.Show(e.Message, CustomerSpecificData.ApplicationName);
         }
      }

      private void DeleteTempPngFiles()
      {
         try
         {
            // One failed delete jumps to the catch, so paths after it in the list are not
            // attempted in that call.
            foreach (var imagePath in symbolImageTempPaths)
            {
               if (File.Exists(imagePath))
                  File.Delete(imagePath);
            }
         }
         catch (Exception e)
         {
            MessageBox.Show(e.Message);
         }
      }

      private readonly List<string> symbolImageTempPaths = new List<string>();

      private void Button2DSymbol_OnClick(object sender, RoutedEventArgs e)
      {
         OpenSymbolSelectionView(false);
      }

      private void ButtonArrowSymbol_OnClick(object sender, RoutedEventArgs e)
      {
         OpenSymbolSelectionView(true);
      }

      private void Window_Closed(object sender, EventArgs e)
      {
         // Temporary preview files are removed when the window closes, whether by Insert, Cancel
         // or the title bar.
         DeleteTempPngFiles();
      }

      private void InsertButton_OnClick(object sender, RoutedEventArgs e)
      {
         var result = ValidateUserInputs();

         // On failed validation the window stays open; ValidateUserInputs has already shown the
         // reason.
         if (!result)
            return;

         // Setting DialogResult tells the caller of ShowDialog which button closed the window.
         DialogResult = true;
         Close();
      }

      private void CancelButton_OnClick(object sender, RoutedEventArgs e)
      {
         DialogResult = false;
         Close();
      }

      /// <summary>
      /// Validate is all neccessary infromation filled in and there is no system inconsistencies.
      /// </summary>
      /// <returns></returns>
      private bool ValidateUserInputs()
      {
         // Stops at the first product that fails a check and shows only that message, so later
         // products are not examined.
         foreach (var productModel in vm.ProductModels)
         {
            if (vm.IsAutoCad)
            {
               if (string.IsNullOrEmpty(productModel.UserCode))
               {
                  MessageBox.Show("User code must be set for all products.", CustomerSpecificData.ApplicationName);
                  return false;
               }

               // A missing ventilation system matters only when the product's
               // EnableVentilationSystems returns true.
               if (productModel.SelectedSystem == null && productModel.EnableVentilationSystems())
               {
                  MessageBox.Show("Ventilation system must be selected for all products.", CustomerSpecificData.ApplicationName);
                  return false;
               }

               if (productModel.IsCoolingDevice && productModel.SelectedCoolingSystem == null)
               {
                  MessageBox.Show("Cooling system must be selected for climate beams with cooling function.", CustomerSpecificData.ApplicationName);
                  return false;
               }

               if (productModel.IsHeatingDevice && productModel.SelectedHeatingSystem == null)
               {
                  MessageBox.Show("Heating system must be selected for climate beams with heating function..", CustomerSpecificData.ApplicationName);
                  return false;
               }
            }
            else
            {
               // Do Revit validations
               if (productModel.IsCoolingDevice)
               {
                  // Null-conditional access gives nullable temperatures; if either system is unset
                  // the lifted comparison is false and the check passes.
                  var supplyTemp = productModel.SelectedCoolingSystem?.Temp1;
                  var returnTemp = productModel.SelectedCoolingRetSystem?.Temp1;
                  // Cooling needs supply below return, e.g. supply 14 and return 17 passes, while
                  // 17 and 14 fails.
                  if (supplyTemp >= returnTemp)
                  {
                     MessageBox.Show("Cooling supply system temperature must be smaller than return system temperature.", CustomerSpecificData.ApplicationName);
                     return false;
                  }
               }
               if (productModel.IsHeatingDevice)
               {
                  var supplyTemp = productModel.SelectedHeatingSystem?.Temp1;
                  var returnTemp = productModel.SelectedHeatingRetSystem?.Temp1;
                  // Heating needs supply above return, e.g. supply 45 and return 35 passes, while
                  // equal values fail.
                  if (supplyTemp <= returnTemp)
                  {
                     MessageBox.Show("Heating supply system temperature must be higher than return system temperature.", CustomerSpecificData.ApplicationName);
                     return false;
                  }
               }
            }
         }

         return true;
      }
   }
}

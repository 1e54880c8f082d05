/*
 * Drives a dialog where the user picks heating and cooling systems for an air device product. The
 * view model arrives with initial combo indices and platform flags; the constructor copies those
 * indices into the combos, hides the return combos outside Revit and explains how the preselection
 * came about. Each time a drop-down closes, supply and return temperatures are checked first and
 * the product type text is rebuilt only if they pass; either step may disable OK. On OK the chosen
 * systems are tagged with their role and stored in PreSelectedSystems for the caller.
 */
using System.Windows;
using System.Windows.Controls;

using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Application.Converters;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Application.Properties;

namespace BelviLix.Plugins.Application.Views
{
    public partial class AirDevicePipingSystemsSelectionView : Window
    {
        public AirDevicePipingSystemsSelectionViewModel ViewModel { get; set; }

        public AirDevicePipingSystemsSelectionView(ref AirDevicePipingSystemsSelectionViewModel viewModel)
        {
            // DataContext is assigned before InitializeComponent so bindings declared in the XAML
            // resolve against the view model as soon as they are created.
            DataContext = viewModel;
            InitializeComponent();

            // ViewModel must be set before PlatformSpecificAdjustments and SetProductTypeInfoLabel
            // run, because both read it.
            ViewModel = DataContext as AirDevicePipingSystemsSelectionViewModel;
            // Title and icon come from the static customer data and the resources, not from the
            // view model.
            Title = string.Format("{0} {1}", CustomerData.CustomerSpecificData.ApplicationName, CustomerData.CustomerSpecificData.PluginAppVersion.ToStringType(".", 1));
            Icon = BitmapToImageSource.Convert(Properties.Resources.belvilixLogo);

            PlatformSpecificAdjustments();

            // Index 0 is treated throughout as no system chosen; only indices above 0 count as a
            // selection.
            HeatingSupplySystemsCombo.SelectedIndex = viewModel.HeatingSupplyIndex;
            CoolingSupplySystemsCombo.SelectedIndex = viewModel.CoolingSupplyIndex;

            // Return combos are used only on Revit; elsewhere one supply combo stands for both
            // supply and return.
            if (viewModel.RevitPlatform)
            {
                HeatingReturnSystemsCombo.SelectedIndex = viewModel.HeatingReturnIndex;
                CoolingReturnSystemsCombo.SelectedIndex = viewModel.CoolingReturnIndex;
            }

            string info;
            // The explanation depends on whether the user had pipes selected and whether they
            // pointed to one system per role; the closing sentence is appended in every case.
            if(viewModel.UserHasSelectedPipes)
            {
                if (viewModel.DistinctiveSelection)
                {
                    info = "Selected pipes contains a distinctive information of systems and those are pre-selected.";
                }
                else
                {
                    info = "Selected pipes does not contain a distinctive system information." + System.Environment.NewLine;
                    info += "Please select the heating and / or cooling systems to be used with the product.";
                }
            }
            else
            {                
                info = "No pipes selected. Please select the heating and / or cooling systems to be used with the product.";
            }            
            info += System.Environment.NewLine + System.Environment.NewLine + "Product type is selected according to the systems selection.";

            InfoLabel.Content = info;
            // Computes the initial product type text and OK state from the indices just set.
            SetProductTypeInfoLabel();            
        }

        /// <summary>
        /// On Revit nothing changes. Otherwise the four return controls are hidden, the supply
        /// labels renamed to cover both directions, window and group box shrunk by 60 units, and
        /// the cooling row moved up by 30 to close the gap.
        /// </summary>
        private void PlatformSpecificAdjustments()
        {
            if(ViewModel.RevitPlatform)
            {
                return;
            }
            HeatingReturnSystemsCombo.Visibility = Visibility.Hidden;
            HeatingReturnSystemsLabel.Visibility = Visibility.Hidden;
            CoolingReturnSystemsCombo.Visibility = Visibility.Hidden;
            CoolingReturnSystemsLabel.Visibility = Visibility.Hidden;
            HeatingSupplySystemsLabel.Content = "Heating supply and return:";
            CoolingSupplySystemsLabel.Content = "Cooling supply and return:";

            Height -= 60.0;
            SystemsGroupBox.Height -= 60.0;

            // Thickness is a struct, so the margin is copied, changed and assigned back; changing
            // Top through the property directly would not compile.
            var margin = CoolingSupplySystemsLabel.Margin;
            margin.Top -= 30.0;
            CoolingSupplySystemsLabel.Margin = margin;

            margin = CoolingSupplySystemsCombo.Margin;
            margin.Top -= 30.0;
            CoolingSupplySystemsCombo.Margin = margin;
        }

        /// <summary>
        /// Re-enables OK first so an earlier disable is undone, then fills the {heating cooling}
        /// placeholder. On AutoCAD a role counts when its supply index is above 0; on Revit supply
        /// and return must both be above 0. With heating supply 2, heating return 1 and cooling
        /// supply 0 on Revit, the text becomes "Insert heating type product."; if no role
        /// qualifies, OK is disabled.
        /// </summary>
        private void SetProductTypeInfoLabel()
        {
            OkButton.IsEnabled = true;
            string info = "Insert {heating cooling} type product.";

            if (ViewModel.AutoCadPlatform)
            {
                if (HeatingSupplySystemsCombo.SelectedIndex > 0 && CoolingSupplySystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "heating and cooling");
                }
                else if (HeatingSupplySystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "heating");
                }
                else if (CoolingSupplySystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "cooling");
                }
                else
                {
                    info = "Please select system(s) to insert the product.";
                    OkButton.IsEnabled = false;
                }
            }

            if (ViewModel.RevitPlatform)
            {
                if (HeatingSupplySystemsCombo.SelectedIndex > 0 && HeatingReturnSystemsCombo.SelectedIndex > 0 &&
                    CoolingSupplySystemsCombo.SelectedIndex > 0 && CoolingReturnSystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "heating and cooling");
                }
                else if (HeatingSupplySystemsCombo.SelectedIndex > 0 && HeatingReturnSystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "heating");
                }
                else if (CoolingSupplySystemsCombo.SelectedIndex > 0 && CoolingReturnSystemsCombo.SelectedIndex > 0)
                {
                    info = info.Replace("{heating cooling}", "cooling");
                }
                else
                {
                    info = "Please select system(s) to insert the product.";
                    OkButton.IsEnabled = false;
                }
            }

            ProductTypeLabel.Content = info;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and hands the value to
            // its caller.
            DialogResult = false;
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // On Revit all four selected systems, on AutoCAD both supply systems, are dereferenced
            // here and must be non-null.
            if(ViewModel.AutoCadPlatform)
            {
                ViewModel.SelectedCoolingSupplySystem.PluginSystemType = PluginSystemTypes.CoolingSupply;
                ViewModel.SelectedHeatingSupplySystem.PluginSystemType = PluginSystemTypes.HeatingSupply;
            }

            if (ViewModel.RevitPlatform)
            {
                ViewModel.SelectedCoolingSupplySystem.PluginSystemType = PluginSystemTypes.CoolingSupply;
                ViewModel.SelectedCoolingReturnSystem.PluginSystemType = PluginSystemTypes.CoolingReturn;
                ViewModel.SelectedHeatingSupplySystem.PluginSystemType = PluginSystemTypes.HeatingSupply;
                ViewModel.SelectedHeatingReturnSystem.PluginSystemType = PluginSystemTypes.HeatingReturn;
            }

            // Cleared first so systems from an earlier confirmation are not kept; they are added
            // cooling before heating, supply before return.
            ViewModel.PreSelectedSystems.Clear();

            if(ViewModel.AutoCadPlatform)
            {
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedCoolingSupplySystem);
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedHeatingSupplySystem);
            }

            if (ViewModel.RevitPlatform)
            {
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedCoolingSupplySystem);
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedCoolingReturnSystem);
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedHeatingSupplySystem);
                ViewModel.PreSelectedSystems.Add(ViewModel.SelectedHeatingReturnSystem);
            }

            DialogResult = true;
        }

        /// <summary>
        /// Returns true when the chosen temperatures are consistent; otherwise writes the error to
        /// the product label, disables OK and returns false. Cooling supply Temp1 must be below its
        /// return and heating supply Temp1 above its return: cooling 7 to 12 passes, cooling 12 to
        /// 12 fails. A pair is checked only when both its indices are above 0.
        /// </summary>
        private bool SetProductTypeInfoLabelBySystemsSelection()
        {
            string info = string.Empty;

            // With all four chosen both rules are checked and their messages joined by a line
            // break; the narrower branches apply only when exactly one pair is complete.
            if (HeatingSupplySystemsCombo.SelectedIndex > 0 && HeatingReturnSystemsCombo.SelectedIndex > 0 &&
                CoolingSupplySystemsCombo.SelectedIndex > 0 && CoolingReturnSystemsCombo.SelectedIndex > 0)
            {
                if(ViewModel.SelectedCoolingSupplySystem.Temp1 >= ViewModel.SelectedCoolingReturnSystem.Temp1)
                {
                    info = "Selected cooling systems supply temperature can't be higher or equal to return temperature.";
                }
                if (ViewModel.SelectedHeatingSupplySystem.Temp1 <= ViewModel.SelectedHeatingReturnSystem.Temp1)
                {
                    if (string.IsNullOrEmpty(info))
                    {
                        info = "Selected heating systems supply temperature can't be lower or equal to return temperature.";
                    }
                    else
                    {
                        info += System.Environment.NewLine + "Selected heating systems supply temperature can't be lower or equal to return temperature.";
                    }                    
                }
            }
            else if (CoolingSupplySystemsCombo.SelectedIndex > 0 && CoolingReturnSystemsCombo.SelectedIndex > 0)
            {
                if (ViewModel.SelectedCoolingSupplySystem.Temp1 >= ViewModel.SelectedCoolingReturnSystem.Temp1)
                {
                    info = "Selected cooling systems supply temperature can't be higher or equal to return temperature.";
                }
            }
            else if (HeatingSupplySystemsCombo.SelectedIndex > 0 && HeatingReturnSystemsCombo.SelectedIndex > 0)
            {
                if (ViewModel.SelectedHeatingSupplySystem.Temp1 <= ViewModel.SelectedHeatingReturnSystem.Temp1)
                {
                    info = "Selected heating systems supply temperature can't be lower or equal to return temperature.";
                }
            }

            if(string.IsNullOrEmpty(info))
            {
                return true;
            }

            ProductTypeLabel.Content = info;
            OkButton.IsEnabled = false;

            return false;
        }

        /// <summary>
        /// All four drop-down handlers validate first and rebuild the product type text only on
        /// success, since the rebuild re-enables OK and would overwrite the error.
        /// </summary>
        private void HeatingSupplySystemsCombo_DropDownClosed(object sender, System.EventArgs e)
        {
            if (SetProductTypeInfoLabelBySystemsSelection())
            {
                SetProductTypeInfoLabel();
            }
        }

        private void HeatingReturnSystemsComboDropDownClosed(object sender, System.EventArgs e)
        {
            if (SetProductTypeInfoLabelBySystemsSelection())
            {
                SetProductTypeInfoLabel();
            }
        }

        private void CoolingSupplySystemsComboDropDownClosed(object sender, System.EventArgs e)
        {
            if (SetProductTypeInfoLabelBySystemsSelection())
            {
                SetProductTypeInfoLabel();
            }
        }

        private void CoolingReturnSystemsComboDropDownClosed(object sender, System.EventArgs e)
        {
            if (SetProductTypeInfoLabelBySystemsSelection())
            {
                SetProductTypeInfoLabel();
            }
        }
    }
}

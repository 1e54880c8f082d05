/*
 * A dialog for picking ventilation supply and extract systems and piping heating and cooling
 * supply and return systems, bound to a VentilationSystemsSelectionViewModel. The constructor
 * reshapes the layout for AutoCAD, where each supply choice also stands for its return, and then
 * restores the previously chosen indices. OK closes with DialogResult true only when validation
 * passes. Validation checks temperatures only on the Revit platform.
 */
using System;
using System.Windows;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using System.Windows.Controls;
using BelviLix.Plugins.Application.Converters;
using BelviLix.Plugins.Application.Properties;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for VentilationSystemsSelectionView.xaml
    /// </summary>
    public partial class VentilationSystemsSelectionView
    {
        /// <summary>
        /// Kept for the platform flags and selected systems read during validation.
        /// </summary>
        private readonly VentilationSystemsSelectionViewModel vm;

        public VentilationSystemsSelectionView(VentilationSystemsSelectionViewModel viewModel)
        {
            DataContext = viewModel;
            this.vm = viewModel;
            InitializeComponent();

            this.Title = CustomerSpecificData.ApplicationName;
            this.Icon = BitmapToImageSource.Convert(Properties.Resources.belvilixLogo);

            // Handle the controls visibility and Label Content changes per platform
            this.PlatformSpecificAdjustments(viewModel.IsAutoCadPlatform);
            
            // Initially select the previous selected some items
            this.VentilationSupplyComboBox.SelectedIndex = viewModel.VentilationSupplyIndex;
            // These indices are applied after the AutoCAD adjustments, so the hidden return combo
            // boxes still receive their stored index.
            this.VentilationExtractComboBox.SelectedIndex = viewModel.VentilationExtractIndex;
            this.PipingHeatingSupplyComboBox.SelectedIndex = viewModel.HeatingSupplyIndex;
            this.PipingHeatingReturnComboBox.SelectedIndex = viewModel.HeatingReturnIndex;
            this.PipingCoolingSupplyComboBox.SelectedIndex = viewModel.CoolingSupplyIndex;
            this.PipingCoolingReturnComboBox.SelectedIndex = viewModel.CoolingReturnIndex;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Failed validation has already shown a message, and the dialog stays open.
            if (ValidateSelections())
            {
                DialogResult = true;
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Compares Temp1 of each supply/return pair and needs strict inequalities. Heating supply
        /// 70 with return 70 is rejected, and 70 with 50 passes. Cooling supply 12 with return 12
        /// is rejected, and 7 with 12 passes. Returns true without any checks when the platform is
        /// not Revit.
        /// </summary>
        private bool ValidateSelections()
        {
            if (vm.IsRevitPlatform)
            {
                if (vm.SelectedHeatingSupplySystem.Temp1 <= vm.SelectedHeatingReturnSystem.Temp1)
                {
                    MessageBox.Show("Heating supply system temperature must be higher than return system temperature.", CustomerSpecificData.ApplicationName);
                    return false;
                }

                if (vm.SelectedCoolingSupplySystem.Temp1 >= vm.SelectedCoolingReturnSystem.Temp1)
                {
                    MessageBox.Show("Cooling supply system temperature must be smaller than return system temperature.", CustomerSpecificData.ApplicationName);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hides both return rows and relabels the supply rows as combined supply and return. It
        /// then shrinks the window and the piping group box by 65 and moves the cooling supply
        /// label and combo box up by 35.
        /// </summary>
        private void PlatformSpecificAdjustments(bool isAutoCadPlatform)
        {
            // Modification of the controls and label text in AutoCAD environment
            if (isAutoCadPlatform)
            {
                this.PipingHeatingReturnLabel.Visibility = System.Windows.Visibility.Hidden;
                this.PipingCoolingReturnLabel.Visibility = System.Windows.Visibility.Hidden;
                this.PipingHeatingReturnComboBox.Visibility = System.Windows.Visibility.Hidden;
                this.PipingCoolingReturnComboBox.Visibility = System.Windows.Visibility.Hidden;

                this.PipingHeatingSupplyLabel.Content = "Heating supply & return:";
                this.PipingCoolingSupplyLabel.Content = "Cooling supply & return:";

                this.Height -= 65;
                this.PipingSystemsGroupBox.Height -= 65;
                // Margin is a Thickness struct, so it has to be copied, changed and reassigned.
                // Changing Margin.Top in place does not compile.
                var tempCoolingPipingSupplyLabelMargin = this.PipingCoolingSupplyLabel.Margin;
                tempCoolingPipingSupplyLabelMargin.Top -= 35;
                this.PipingCoolingSupplyLabel.Margin = tempCoolingPipingSupplyLabelMargin;
                var tempCoolingPipingSupplyComboBoxMargin = this.PipingCoolingSupplyComboBox.Margin;
                tempCoolingPipingSupplyComboBoxMargin.Top -= 35;
                this.PipingCoolingSupplyComboBox.Margin = tempCoolingPipingSupplyComboBoxMargin;
            }
        }
    }
}

/*
 * A dialog that chooses how rooms are selected, bound to a RoomSelectionTypeViewModel passed in by
 * the caller. The caller reads the outcome from two places: DialogResult, and
 * vm.SelectedType.SelType. OK sets true and writes the typed height into the view model. Cancel
 * and the open-selection-tool button both set false and record which one was used in SelType.
 * Optional rows (the height input and the explanation text) are shown or hidden by platform and by
 * the chosen type. The window height is shrunk or grown by fixed amounts to match, so every shrink
 * must stay paired with a matching grow.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelviLix.Plugins.Application.Converters;
using BelviLix.Plugins.Application.Properties;
using BelviLix.Plugins.Application.ViewModels;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Services;
using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for RoomSelectionTypeView.xaml
    /// </summary>
    public partial class RoomSelectionTypeView
    {
        private readonly RoomSelectionTypeViewModel vm;
        /// <summary>
        /// Amount taken off the window height when the explanation text is collapsed.
        /// </summary>
        private const int SpaceReservationExplanationText = 55;
        /// <summary>
        /// Extra amount taken off, on top of the explanation amount, when the height input row is
        /// hidden outside AutoCAD.
        /// </summary>
        private const int SpaceReservationRoomHeightField = 25;

        /// <summary>
        /// When singleRoomOnly is true, the XAML defaults for the OK label and the tool button are
        /// kept. When firstSelection is true, the tool button is hidden.
        /// </summary>
        public RoomSelectionTypeView(RoomSelectionTypeViewModel viewModel, bool singleRoomOnly = false , bool firstSelection = true)
        {
            DataContext = viewModel;
            this.vm = viewModel;
            InitializeComponent();

            this.Title = CustomerSpecificData.ApplicationName;
            SelTypeCombo.SelectedIndex = 0;
            this.Icon = BitmapToImageSource.Convert(Properties.Resources.belvilixLogo);


            if (!singleRoomOnly)
            {
                this.OkButton.Content = "Select Room";
                // Content is appended to with +=, so the module name is added after the button's
                // existing text.
                this.OpenSelToolButton.Content += CustomerSpecificData.ModuleName;
                // Hidden keeps the button's layout space, unlike Collapsed.
                this.OpenSelToolButton.Visibility = firstSelection ? Visibility.Hidden : Visibility.Visible;
            }

            // The text box starts from the view model's height, so reopening the dialog shows the
            // last value.
            HeightLevelTextBox.Text = viewModel.RoomHeightLevel.ToString();

            // The space height level input is only shown in Autocad
            this.HeightLevelInputStatus(vm.IsAutoCAD ? Visibility.Visible : Visibility.Collapsed);

            // Hide the explanation in Autocad
            if (this.vm.IsAutoCAD)
            {
                ExplanationText.Visibility = System.Windows.Visibility.Collapsed;
                // In AutoCAD the window starts 55 shorter because the explanation text is never
                // shown there.
                this.Height -= SpaceReservationExplanationText;
            }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // If DataContext is not a RoomSelectionTypeViewModel, the height is not stored, but
            // the dialog still closes with true.
            var currentVm = DataContext as RoomSelectionTypeViewModel;
            if (currentVm != null)
            {
                // Height of the space is same as what is in the textbox
                double height;
                // A text that fails to parse keeps the dialog open and leaves the view model
                // untouched.
                if (!double.TryParse(HeightLevelTextBox.Text, out height))
                {
                    return;
                }

                currentVm.RoomHeightLevel = height;
            }
            DialogResult = true;
            Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Cancel and the open-selection-tool button both end with DialogResult false. Callers
            // tell them apart only through SelectedType.SelType.
            DialogResult = false;
            var vm = DataContext as RoomSelectionTypeViewModel;
            // The view model is used without a null check here.
            vm.SelectedType.SelType = RoomSelectionType.Cancel;
            Close();
        }

        private void HeightLevel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                ((TextBox)sender).Text = "0";
            }
        }

        private void HeightLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = (TextBox)sender;
            if (textbox.Text == string.Empty)
            {
                textbox.Text = "0";
            }
        }

        private void SelTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var selType = comboBox?.SelectedValue as SelectionType;
            if (selType != null)
            {
                // The space type is recognised by comparing its display Name with a resource
                // string, so renaming that resource text changes which entry counts as a space.
                if (selType.Name.Equals(Properties.Resources.RoomSelTypeSpaceText))
                {
                    // Choosing the space type hides the height row. Outside AutoCAD the window
                    // shrinks by 25 + 55 = 80. In AutoCAD it shrinks by 55, and the explanation
                    // stays collapsed.
                    this.HeightLevelInputStatus(Visibility.Collapsed);

                    if (vm.IsAutoCAD)
                    {
                        ExplanationText.Visibility = System.Windows.Visibility.Collapsed;
                        this.Height -= SpaceReservationExplanationText;
                    }
                    else
                    {
                        ExplanationText.Visibility = System.Windows.Visibility.Collapsed;
                        this.Height -= SpaceReservationRoomHeightField + SpaceReservationExplanationText;
                    }
                }
                else
                {
                    // Choosing any other type shows the height row again. The window grows by 80
                    // outside AutoCAD, where the explanation is also shown, and by 55 in AutoCAD.
                    HeightLevelInputStatus(Visibility.Visible);

                    if (vm.IsAutoCAD)
                    {
                        ExplanationText.Visibility = System.Windows.Visibility.Collapsed;
                        this.Height += SpaceReservationExplanationText;
                    }
                    else
                    {
                        ExplanationText.Visibility = System.Windows.Visibility.Visible;
                        // This adds back what the space branch removed for non-AutoCAD; the AutoCAD
                        // branch adds back the explanation amount its space branch removed.
                        this.Height += SpaceReservationRoomHeightField + SpaceReservationExplanationText;
                    }
                }

            }
        }

        /// <summary>
        /// Keeps the height text box, its label and its unit label in the same visibility state.
        /// </summary>
        private void HeightLevelInputStatus(Visibility status)
        {
            // Show or hide the roomHeightLevel input
            this.HeightLevelTextBox.Visibility = status;
            this.HeightLevelLabel.Visibility = status;
            this.HeightLevelUnitLabel.Visibility = status;
        }

        private void OpenSelToolButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            var vm = DataContext as RoomSelectionTypeViewModel;
            // Records that the user asked for the selection tool before closing with false.
            vm.SelectedType.SelType = RoomSelectionType.OpenSelectionTool;
            Close();
        }
    }
}

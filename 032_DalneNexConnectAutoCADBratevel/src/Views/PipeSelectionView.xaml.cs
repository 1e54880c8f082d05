/*
 * Dialog for choosing a pipe series and size and the spacing and height at which supply and return
 * pipes are drawn. The constructor binds the view model and fills both text boxes with defaults,
 * writing the same defaults into the model. Each text change revalidates through PipeDistancesOk,
 * which updates the description label and enables OK only for valid input. Supply and return
 * heights lie half the pipe distance above and below the entered center height. Closing the series
 * drop-down reloads the size choices, and OK and Cancel close with DialogResult true or false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.MagiCOM;

namespace DalneNex.Connect.AutoCAD.Bratevel.Views
{
    /// <summary>
    /// Interaction logic for PipeSelectionView.xaml
    /// </summary>
    public partial class PipeSelectionView : Window
    {
        public PipeSelectionView(PipeSelectionViewModel viewModel)
        {
            DataContext = viewModel;
            ViewModel = viewModel;

            // Named controls exist only after InitializeComponent, so the Title and text box
            // assignments must follow it.
            InitializeComponent();
            Title = ViewModel.ViewTitle;

            // The defaults 60 and 120 give supply 150 mm and return 90 mm, both above the 50 mm
            // minimums, so the dialog opens with valid input.
            PipesDistanceTextBox.Text = viewModel.PipesDistance = PipeSelectionViewModel.DefaultPipesDistance;
            PipesCenterHeightLevelTextBox.Text = viewModel.PipesCenterHeightLevel =
                PipeSelectionViewModel.DefaultPipesCenterHeightLevel;
        }

        public PipeSelectionViewModel ViewModel { get; set; }

        private void SetPipeDistancesDescription()
        {
            PipesDistanceDescriptionLabel.Content = string.Empty;
            if (PipeDistancesOk(out int pipesDistanceMm, out double supplyPipeHeightLevelMm, out double returnPipeHeightLevelMm))
            {
                // N1 shows one decimal, e.g. distance 55 and center 100 give 127.5 mm and 72.5 mm.
                PipesDistanceDescriptionLabel.Content =
                    $"Supply pipe distance from ground level is {supplyPipeHeightLevelMm:N1} mm." + Environment.NewLine + $"Return pipe distance from ground level is {returnPipeHeightLevelMm:N1} mm.";
                return;
            }

            // On a parse failure pipesDistanceMm is 0 and returnPipeHeightLevelMm is 0, so both
            // minimum messages can appear.
            if (pipesDistanceMm < PipeSelectionViewModel.MinPipeDistanceMm)
                PipesDistanceDescriptionLabel.Content =
                    $"Minimum supply and return pipe distance is {PipeSelectionViewModel.MinPipeDistanceMm} mm." + Environment.NewLine;
            if (returnPipeHeightLevelMm < PipeSelectionViewModel.MinReturnPipeHeightLevelMm)
                PipesDistanceDescriptionLabel.Content +=
                    $"Minimum return pipe distance from ground level is {PipeSelectionViewModel.MinReturnPipeHeightLevelMm} mm.";
        }

        /// <summary>
        /// Valid input needs both fields to parse as int, a distance of at least MinPipeDistanceMm
        /// and a return height of at least MinReturnPipeHeightLevelMm. E.g. distance 60 with center
        /// 70 gives return 40 and fails. The center field is not parsed if the distance field
        /// fails.
        /// </summary>
        private bool PipeDistancesOk(out int pipesDistanceMm,
            out double supplyPipeHeightLevelMm, out double returnPipeHeightLevelMm)
        {
            supplyPipeHeightLevelMm = returnPipeHeightLevelMm = 0;

            if (int.TryParse(PipesDistanceTextBox.Text, out pipesDistanceMm)
                && int.TryParse(PipesCenterHeightLevelTextBox.Text, out int centerHl))
            {
                // Dividing by 2.0 keeps the half for odd distances, e.g. 55 gives 27.5.
                supplyPipeHeightLevelMm = centerHl + pipesDistanceMm / 2.0;
                returnPipeHeightLevelMm = centerHl - pipesDistanceMm / 2.0;

                if (pipesDistanceMm >= PipeSelectionViewModel.MinPipeDistanceMm
                    && returnPipeHeightLevelMm >= PipeSelectionViewModel.MinReturnPipeHeightLevelMm)
                    return true;
            }

            return false;
        }

        private void SetOkButtonStatus()
        {
            // The button state always matches the same check the description label uses.
            OkButton.IsEnabled = PipeDistancesOk(out _, out _, out _);
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void PipesDistanceTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            SetPipeDistancesDescription();
            SetOkButtonStatus();
        }

        private void PipesCenterHeightLevelTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            SetPipeDistancesDescription();
            SetOkButtonStatus();
        }

        private void PipeSeriesComboDropDownClosed(object sender, EventArgs e)
        {
            // With no series selected the null-conditional sets ItemsSource to null, which clears
            // the size list.
            PipeSeriesSizeCombo.ItemsSource = ViewModel.SelectedPipeSeries?.Sizes;
        }
    }

    public class PipeSelectionViewModel
    {
        /// <summary>
        /// Limits in millimetres used by PipeDistancesOk and quoted in the label messages.
        /// </summary>
        public const int MinPipeDistanceMm = 50;
        public const int MinReturnPipeHeightLevelMm = 50;

        /// <summary>
        /// Kept as strings because they are written straight into the text boxes.
        /// </summary>
        public const string DefaultPipesDistance = "60";
        public const string DefaultPipesCenterHeightLevel = "120";

        public PipeSelectionViewModel(string appName, List<MagiProjPipeSerie> pipeSeries)
        {
            ViewTitle = appName;
            PipeSeries = pipeSeries;
        }

        public string ViewTitle { get; set; }
        public List<MagiProjPipeSerie> PipeSeries { get; set; }
        public MagiProjPipeSerie SelectedPipeSeries { get; set; }
        public MagiProjPipeSerieSize SelectedPipeSeriesSize { get; set; }
        public string PipesDistance { get; set; }
        public string PipesCenterHeightLevel { get; set; }
    }
}

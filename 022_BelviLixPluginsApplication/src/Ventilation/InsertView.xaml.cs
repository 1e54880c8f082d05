/*
 * Code-behind for a single-product insert dialog that validates air flow, offset and user code as
 * the user types, and enables OK only when the fields needed on the current platform are valid. On
 * AutoCAD, the offset row is hidden and the user code moves into its slot; on Revit, the user code
 * is hidden. Pressing Enter in any text box acts like OK when OK is enabled, and leaving with OK
 * rewrites the numbers rounded and in invariant culture.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using BelviLix.Plugins.Application.ViewModels;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    ///     Interaction logic for InsertView.xaml
    /// </summary>
    public partial class InsertView : Window
    {
        public InsertView(InsertViewModel viewModel)
        {
            DataContext = viewModel;
            // This is stored before InitializeVisibilityAndSize runs, because that method reads
            // the platform flags from it.
            InsertViewModel = viewModel;
            InitializeComponent();
            InitializeVisibilityAndSize();
            Title = viewModel.DialogTitle;
        }

        private void InitializeVisibilityAndSize()
        {
            // The dialog starts one row shorter, by the gap between the user-code and offset
            // boxes, since AutoCAD and Revit each hide one of those rows.
            Height -= UserCodeTextBox.Margin.Top - OffsetTextBox.Margin.Top;

            if(InsertViewModel.AutoCadPlatform)
            {
                OffsetLabel.Visibility = Visibility.Hidden;
                OffsetTextBox.Visibility = Visibility.Hidden;
                OffsetUnitLabel.Visibility = Visibility.Hidden;
                UserCodeLabel.Margin = OffsetLabel.Margin;
                UserCodeTextBox.Margin = OffsetTextBox.Margin;
            }

            if (InsertViewModel.RevitPlatform)
            {
                UserCodeLabel.Visibility = Visibility.Hidden;
                UserCodeTextBox.Visibility = Visibility.Hidden;
            }
        }

        private InsertViewModel InsertViewModel { get; }

        /// <summary>
        /// All three flags start false, and ButtonOkHandler changes OK only after a TextChanged
        /// handler has run.
        /// </summary>
        private bool AirFlowOk { get; set; }
        private bool OffsetOk { get; set; }
        private bool UserCodeOk { get; set; }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ExitDialogWithOk();
        }

        private void AirFlowTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            AirFlowOk = false;
            // Air flow must parse in the current culture and be strictly positive, so 0 is
            // rejected; offset below allows 0.
            if (double.TryParse(AirFlowTextBox.Text, out double value) && value > 0)
            {
                AirFlowOk = true;
            }

            ButtonOkHandler();
        }

        private void OffsetTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            OffsetOk = false;

            if (double.TryParse(OffsetTextBox.Text, out double value) && value >= 0)
            {
                OffsetOk = true;
            }

            ButtonOkHandler();
        }

        private void UserCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var userCodeRegex = new Regex("^[a-zA-Z0-9_]+$");
            // The user code must be 1 to 10 ASCII letters, digits or underscores. For example,
            // AB_12 passes, while AB-12 or an eleven-character code fails.
            if (UserCodeTextBox.Text.Length > 0 && UserCodeTextBox.Text.Length <= 10 && userCodeRegex.IsMatch(UserCodeTextBox.Text))
            {
                UserCodeOk = true;
            }
            else
            {
                UserCodeOk = false;
            }

            ButtonOkHandler();
        }

        private void AirFlowTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void OffsetTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void UserCodeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDownHandler(e);
        }

        private void ButtonOkHandler()
        {
            // Each platform checks only the fields it shows; if neither platform flag is set, OK
            // keeps its current state.
            if (InsertViewModel.AutoCadPlatform)
            {
                if (AirFlowOk && UserCodeOk)
                {
                    OkButton.IsEnabled = true;
                }
                else
                {
                    OkButton.IsEnabled = false;
                }
            }

            if (InsertViewModel.RevitPlatform)
            {
                if (AirFlowOk && OffsetOk)
                {
                    OkButton.IsEnabled = true;
                }
                else
                {
                    OkButton.IsEnabled = false;
                }
            }
        }

        private void TextBoxKeyDownHandler(KeyEventArgs e)
        {
            // Other keys are ignored, and Enter does nothing while OK is disabled.
            if (e.Key == Key.Return)
            {
                if (OkButton.IsEnabled)
                {
                    ExitDialogWithOk();
                }
            }
        }

        private void ExitDialogWithOk()
        {
            // Parses in the current culture, then writes back invariant text. Decimal rounding
            // goes to the even digit, so an air flow of 1.23455 becomes 1.2346 and an offset of
            // 2.25 becomes 2.2.
            var number = decimal.Parse(AirFlowTextBox.Text);
            AirFlowTextBox.Text = Math.Round(number, 4).ToString(CultureInfo.InvariantCulture);

            var numberOffset = decimal.Parse(OffsetTextBox.Text);
            OffsetTextBox.Text = Math.Round(numberOffset, 1).ToString(CultureInfo.InvariantCulture);

            DialogResult = true;
            Close();
        }
    }
}

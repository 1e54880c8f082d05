/*
 * A dialog that asks for a room height and hands it back through RoomHeightLevel. The box accepts
 * only digit input and never stays empty, so OK normally has a number to parse. OK stores the
 * value and closes with DialogResult true. Cancel closes with false, and RoomHeightLevel is then
 * left unchanged.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelviLix.Plugins.Application.Converters;
using BelviLix.Plugins.Application.Properties;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for RoomHeightView.xaml
    /// </summary>
    public partial class RoomHeightView
    {
        public RoomHeightView()
        {
            InitializeComponent();
            Icon = BitmapToImageSource.Convert(Properties.Resources.belvilixLogo);
        }

        public double RoomHeightLevel { get; set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            double height;
            // If parsing fails, the dialog stays open with no message and RoomHeightLevel keeps
            // its old value.
            if (!double.TryParse(HeightLevel.Text, out height))
            {
                return;
            }

            RoomHeightLevel = height;
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

            Close();
        }

        private void HeightLevel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A typed chunk with any non-digit, such as "." or "-", is rejected and the whole box
            // is reset to "0". Only whole non-negative numbers can be typed.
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
            // Deleting the last digit turns the box into "0" rather than leaving it empty.
            if (textbox.Text == string.Empty)
            {
                textbox.Text = "0";
            }
        }
    }
}

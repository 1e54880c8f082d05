/*
 * Text-entry window that binds to itself: the constructor makes the window its own data context
 * and seeds Text, whose setter raises change notifications for the bindings. Clicking OK sets a
 * true dialog result.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace UfhRoute2DViewer
{
    public partial class GetTextDialog : Window, INotifyPropertyChanged
    {
        private string _text;

        public string Text 
        { 
            get { return _text; }
            set { _text = value; OnPropertyChanged(); }
        }

        public GetTextDialog(string text)
        {
            InitializeComponent();
            this.DataContext = this;
            Text = text;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void GetTextDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Selecting everything before focusing means the first keystroke replaces the preset
            // text.
            TextBox.SelectAll();
            TextBox.Focus();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

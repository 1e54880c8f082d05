// Stand-in for EO.Wpf (the WPF control that hosts an EO.WebBrowser view).
namespace EO.Wpf
{
    public class WebControl : System.Windows.Controls.Control
    {
        public EO.WebBrowser.WebView WebView { get; set; } = new EO.WebBrowser.WebView();
    }
}

// Code of the Plugin Manager's error dialog.
namespace BelviLix.PluginManager.PluginManagerWPF.Views
{
  using System.Windows;

  public partial class ErrorDialogWPF : Window
  {
    public ErrorDialogWPF()
    {
      InitializeComponent();
    }
  }
}

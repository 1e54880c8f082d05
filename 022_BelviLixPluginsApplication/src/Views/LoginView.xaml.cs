/*
 * Shows a login dialog bound to a LoginViewModel, focuses the username box on opening, and on the
 * button click copies the password box text into the view model before closing with DialogResult
 * true.
 */
using BelviLix.Plugins.Application.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace BelviLix.Plugins.Application.Views
{
   public partial class LoginView : Window
   {
      public LoginView(LoginViewModel viewmodel)
      {
         InitializeComponent();
         DataContext = viewmodel;
         FocusManager.SetFocusedElement(this, TxtBxUserName);
      }

      private void Button_Click(object sender, RoutedEventArgs e)
      {
         // PasswordBox text is not bindable, so it is copied here.
         if (DataContext is LoginViewModel viewmodel)
            viewmodel.Password = PasswrdBx.Password;

         DialogResult = true;
         Close();
      }
   }
}

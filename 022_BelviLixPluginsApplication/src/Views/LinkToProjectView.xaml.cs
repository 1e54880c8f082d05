/*
 * Provides a window for signing in to the selection tool service and linking, creating or
 * unlinking a selection tool project for the current CAD project. On opening it logs in at once
 * with the credentials held by the view model and sets the login and logout buttons to match. If
 * that login works and an existing link with a project id is found, it fetches the project name
 * and locks the name box. Create, delete, login and logout handlers each update the shared
 * CustomerSpecificData.ProjectLinkInfo or the stored credentials and then refresh button and text
 * box states.
 */
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.ViewModels;
using static BelviLix.Plugins.Models.CustomerData;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace BelviLix.Plugins.Application.Views
{
   public partial class LinkToProjectView : Window
   {
      private readonly LinkToProjectViewModel viewModel;
      private readonly VentilationApplication ventilationApplication;
      private readonly VentilationConnectionModule ventilationConnectionModule;

      public LinkToProjectView(LinkToProjectViewModel viewModel, VentilationApplication ventApplication, VentilationConnectionModule ventConnectionModule)
      {
         this.InitializeComponent();

         this.DataContext = viewModel;
         this.viewModel = viewModel;
         this.ventilationApplication = ventApplication;
         this.ventilationConnectionModule = ventConnectionModule;

         // PasswordBox.Password cannot be data-bound, so the stored password is copied into the
         // box by hand.
         txtPassword.Password = viewModel.SecurePassword;
         var login = this.ventilationConnectionModule.Login(this.viewModel.Username, this.viewModel.SecurePassword);

         // Login and logout buttons are kept opposite: a successful login disables login and
         // enables logout.
         btnLogin.IsEnabled = !login;
         btnLogout.IsEnabled = !btnLogin.IsEnabled;

         // If login is succesfull and there is an existing project link set, disable edit box and set view to a correct set
         if (login && this.ventilationApplication.GetSelectionToolCADProjectLink(CustomerSpecificData.ProjectLinkInfo))
         {
            // There is already link between CAD some CAD project and selection tool project
            if (CustomerSpecificData.ProjectLinkInfo.ProjectId != string.Empty)
            {
               btnDelete.IsEnabled = true;
               // The name lookup uses the credentials in CustomerSpecificData rather than those in
               // the view model.
               this.viewModel.ProjectName = ventilationConnectionModule.GetSelectionToolProjectName(CustomerSpecificData.Username, CustomerSpecificData.Password, CustomerSpecificData.ProjectLinkInfo.ProjectId);
               // The name box is locked only when a name comes back; a null name leaves it
               // editable.
               if (this.viewModel.ProjectName != null)
                  txtProject.IsReadOnly = true;
            }
         }
      }

      private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
      {
         // Opens the link's URI through the shell; marking the event handled stops further
         // navigation handling.
         Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
         e.Handled = true;
      }

      private void BtnCloseClick(object sender, RoutedEventArgs e)
      {
         Close();
      }

      private void BtnCreateAndLinkToProjectClick(object sender, RoutedEventArgs e)
      {
         if (txtProject.Text != string.Empty)
         {
            // A fresh GUID is sent with the new project and stored as ProjectExternalId.
            var externalId = Guid.NewGuid().ToString();

            var id = ventilationConnectionModule.CreateSelectionToolProject(this.viewModel.ProjectName, this.viewModel.Username, this.viewModel.SecurePassword, externalId);
            try
            {
               // A null id from the service ends the handler silently, leaving the existing link
               // data and UI unchanged.
               if (id == null)
                  return;

               CustomerSpecificData.ProjectLinkInfo.ProjectId = id;
               CustomerSpecificData.ProjectLinkInfo.ProjectExternalId = externalId;
               // Saves the updated ProjectLinkInfo through the application so the new project id
               // becomes the CAD project's link.
               ventilationApplication.LinkSelectionToolProjectToCADProject(CustomerSpecificData.ProjectLinkInfo);

               MessageBox.Show("Project created successfully.", CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);

               btnDelete.IsEnabled = true;
               txtProject.IsReadOnly = true;
            }
            catch (Exception ex)
            {
               MessageBox.Show("Error when creating the project: " + ex, CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
         }
         else
         {
            MessageBox.Show("Please give the name of the project.", CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
         }
      }

      private void BtnDeleteClick(object sender, RoutedEventArgs e)
      {
         // Unlinking saves ProjectLinkInfo with an empty ProjectId, the same value the constructor
         // treats as no link.
         CustomerSpecificData.ProjectLinkInfo.ProjectId = string.Empty;
         ventilationApplication.LinkSelectionToolProjectToCADProject(CustomerSpecificData.ProjectLinkInfo);
         MessageBox.Show("Project link deleted successfully.", CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
         btnDelete.IsEnabled = false;
         txtProject.Text = string.Empty;
         txtProject.IsReadOnly = false;
         this.viewModel.ProjectName = string.Empty;
      }

      private void BtnLoginClick(object sender, RoutedEventArgs e)
      {
         var login = ventilationConnectionModule.Login(this.viewModel.Username, this.viewModel.SecurePassword);
         MessageBox.Show(login ? "Login successful" : "Invalid username or password", CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
         btnLogin.IsEnabled = !login;
         btnLogout.IsEnabled = login;
      }

      private void BtnLogoutClick(object sender, RoutedEventArgs e)
      {
         // Blanks the stored username and password values under the current user's registry key
         // before clearing the boxes and view model.
         WinRegistryReader.WriteToRegistry("HKEY_CURRENT_USER\\SOFTWARE\\Privoza\\BelviLix Plugin", "Username", string.Empty);
         WinRegistryReader.WriteToRegistry("HKEY_CURRENT_USER\\SOFTWARE\\Privoza\\BelviLix Plugin", "Password", string.Empty);
         this.txtUserName.Text = string.Empty;
         this.txtPassword.Password = string.Empty;
         viewModel.Username = string.Empty;
         viewModel.SecurePassword = string.Empty;
         MessageBox.Show("Successfully logged out", CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
         btnLogin.IsEnabled = true;
         btnLogout.IsEnabled = false;
      }

      private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
      {
         // Uses dynamic, so any DataContext with a settable SecurePassword property receives the
         // typed password; one without it throws at run time.
         if (this.DataContext != null)
            (this.DataContext as dynamic).SecurePassword = (sender as PasswordBox).Password;
      }
   }
}

/*
 * Shows a tree of floors and spaces built from the view model and drives one action button whose
 * meaning depends on the mode. In upload mode the button asks for confirmation and checks that a
 * project id is set. It then hands the project, the credentials and the ventilation application to
 * SpaceConnectionModule.UploadSpaces, and the window stays open. In import mode the button closes
 * with DialogResult true, and the caller does the insertion. The project id is pushed into the
 * view model once, at construction.
 */
using System.Windows;
using BelviLix.Plugins.Application.Space;
using BelviLix.Plugins.Application.ViewModels;
using System;
using BelviLix.Plugins.Application.Ventilation;
using static BelviLix.Plugins.Models.CustomerData;

namespace BelviLix.Plugins.Application.Views
{
    /// <summary>
    /// Interaction logic for UploadImportSpacesView.xaml
    /// </summary>
    public partial class UploadImportSpacesView
    {
        private readonly SpaceConnectionModule spaceConnectionModule;
        private readonly UploadImportSpacesViewModel viewModel;
        private readonly VentilationApplication ventilationApplication;
        private readonly Version pluginVersion;
        private readonly SpacesViewMode viewMode;
        public String ProjectId { get; set; }

        public UploadImportSpacesView(UploadImportSpacesViewModel vm, SpaceConnectionModule connModule, VentilationApplication ventilationApplication, SpacesViewMode mode, Version pluginVer, string projId)
        {
            InitializeComponent();
            DataContext = vm;
            this.spaceConnectionModule = connModule;
            this.viewModel = vm;
            this.ventilationApplication = ventilationApplication;
            this.pluginVersion = pluginVer;
            this.viewMode = mode;
            this.ProjectId = projId;
            // The id is copied only here, so setting ProjectId later does not reach the view
            // model.
            this.viewModel.ProjectId = this.ProjectId;

            if (this.viewMode == SpacesViewMode.SpacesViewModeImport)
            {
                this.btnUploadImportSpaces.Content = "Insert Products";
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The tree is built on Loaded from the view model's floors, mode and project, and is
            // rebuilt if Loaded fires again.
            treeView1.ItemsSource = TreeViewModel.SetTree(viewModel.Floors, viewModel.ViewMode, viewModel.Project);
        }


        private void BtnUploadSpacesClick(object sender, RoutedEventArgs e)
        {
            if (viewMode == SpacesViewMode.SpacesViewModeUpload)
            {
                // Answering No cancels the upload before any project check or server call.
                if (MessageBox.Show("Uploading spaces will overwrite the existing spaces in the ZalnoLix project. Proceed?",
                    "Question", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
            }

            switch (viewMode)
            {
                case SpacesViewMode.SpacesViewModeUpload:
                    // An empty id means the drawing has no linked project. The message is shown
                    // and the window stays open.
                    if (ProjectId == String.Empty)
                    {
                        MessageBox.Show(
                        "Project not linked to any ZalnoLix project. Please create a link before uploading spaces.",
                        CustomerSpecificData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                    }

                    // The "R" argument is passed through as it stands. The credentials come from
                    // CustomerSpecificData, not from the user.
                    spaceConnectionModule.UploadSpaces("R", pluginVersion, CustomerSpecificData.ApplicationName,
                        ProjectId, viewModel.Project, CustomerSpecificData.Username, CustomerSpecificData.Password, ventilationApplication);
                    break;

                case SpacesViewMode.SpacesViewModeImport:
                    // In import mode the button only closes the dialog. ShowDialog then returns
                    // true to the caller.
                    DialogResult = true;
                    Close();
                    break;
            }

        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}

/*
 * Code-behind for the main window: builds the UI, sets the window icon from an embedded resource,
 * centers the window and creates its view model.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.ViewModels;
using BelviLix.AutoDesign.ServiceApp.Views.Extenders;
namespace BelviLix.AutoDesign.ServiceApp.Views
{
    internal partial class MainWindowView
    {
        public MainWindowViewModel ViewModel { get; }

        public MainWindowView(IAppServices services)
        {
            InitializeComponent();

#pragma warning disable ERP022
            Icon = new BitmapImage(new Uri("pack://application:,,,/BelviLix.AutoDesign.ServiceApp;component/Properties/RalneRel.ico", UriKind.Absolute));
            // Created after InitializeComponent, because the view model constructor reads the
            // named navigation container and subscribes to Closing.
            ViewModel = new MainWindowViewModel(Dispatcher, this, services);
#pragma warning restore ERP022
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}

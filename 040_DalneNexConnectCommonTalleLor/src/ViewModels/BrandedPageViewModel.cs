using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.TalleLor.Data;
using RenriRix;
using RenriRix.ViewModels;

namespace DalneNex.Connect.Common.TalleLor.ViewModels
{
    /// <summary>
    /// Event handler for the event that is triggered when a branded button is clicked.
    /// </summary>
    /// <param name="sender">The object that triggered the event.</param>
    /// <param name="args">The event arguments containing information about the branded search invocation.</param>
    public delegate void BrandedButtonClickedHandler(object sender, BrandedSearchInvokeEventArgs args);

    /// <summary>
    /// Represents the view model for the branded page.
    /// </summary>
    public class BrandedPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the collection of ConnectFeatureInfo objects representing the recently used buttons.
        /// </summary>
        /// <value>
        /// The RecentlyUsedButtonsFeatureInfos collection.
        /// </value>
        public ObservableCollection<ConnectFeatureInfo> RecentlyUsedButtonsFeatureInfos { get; set; }

        /// <summary>
        /// BrandedPageViewModel constructor.
        /// </summary>
        /// <param name="dispatcher"></param>
        public BrandedPageViewModel(Dispatcher dispatcher) : base(dispatcher)
        {
            BrandedSearchCommand = new RelayCommand(CommandButtonsCanExecute, CommandButtonsExecute);
        }

        /// <summary>
        /// Retrieves a list of ConnectFeatureInfo objects that belong to the branded module.
        /// </summary>
        /// <returns>List of ConnectFeatureInfo objects.</returns>
        public List<ConnectFeatureInfo> GetBrandedFeatureInfos()
        {
            // Only features whose ModuleKey is "TalleLor" belong on this page.
            return ConfigManager.Feature.GetFeatures<ConnectFeatureInfo>().Where(x => x.ModuleKey == "TalleLor").ToList();
        }

        /// <summary>
        /// Executes the command buttons based on the specified parameter.
        /// </summary>
        /// <param name="parameter">Command button parameter.</param>
        private void CommandButtonsExecute(object parameter)
        {
            var key = parameter as string;
            // The feature is looked up again by key, so subscribers get the configured feature
            // rather than the copy stored in the recently used setting.
            var featureInfo = ConfigManager.Feature.GetFeature<ConnectFeatureInfo>(key);
            var searchInvokeEventArgs = new BrandedSearchInvokeEventArgs { FeatureInfo = featureInfo };
            InvokeBrandedButtonClicked(searchInvokeEventArgs);
        }

        /// <summary>
        /// Invokes the BrandedButtonClicked event.
        /// </summary>
        /// <param name="args">The BrandedSearchInvokeEventArgs object containing event data.</param>
        private void InvokeBrandedButtonClicked(BrandedSearchInvokeEventArgs args)
        {
            if (OnButtonClicked != null)
            {
                // Subscribers run on a thread-pool task, so the click returns at once. Anything
                // they do to the UI or the recently used collection happens off the UI thread,
                // which is why the view marshals collection changes.
                Task.Run(() => OnButtonClicked(this, args));
            }
        }

        /// <summary>
        /// Determines whether the command button can be executed.
        /// </summary>
        /// <param name="parameter">Command button parameter.</param>
        /// <returns>True if the command button can be executed, False otherwise.</returns>
        private bool CommandButtonsCanExecute(object parameter)
        {
            // Tiles are always clickable; this never disables the command.
            return true;
        }

        /// <summary>
        /// Occurs when a branded button is clicked.
        /// </summary>
        public event BrandedButtonClickedHandler OnButtonClicked;
        /// <summary>
        /// Gets the command executed by the branded buttons.
        /// </summary>
        public RelayCommand BrandedSearchCommand { get; }

        /// <summary>
        /// Represents the key used for identification purposes.
        /// </summary>
        public static readonly string Key = "TalleLorHelp";
    }
}

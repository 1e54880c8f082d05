/*
 * Handles pump products over piping systems. Inserting reads pump pipework data for the systems a
 * derived class returns and lets the user refine it in a dialog. The connection module then turns
 * the view model into a pump, which is inserted through the shared service and logged as a
 * statistic. Viewing asks the service for a product code, lets the derived class map it to a
 * hyperlink and opens that link. A derived class must set PipingService and PipingConnModule
 * before either command runs.
 */
using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace BelviLix.Plugins.Application.Piping
{
    /// <summary>
    ///     Implements application functionls related to piping.
    /// </summary>
    public abstract class PipingApplication : BasePluginApplication
    {
        #region Constants and Fields

        // Tags which are replaced before real use.
        public const string ManufacturerTag = "_Manufacturer_";

        // User prompts for all manufacturers.
        public const string ViewCommandUserPrompt = "Select the " + ManufacturerTag + " pump product to be viewed in a browser";

        protected static PipingService PipingService;
        protected PipingConnectionModule PipingConnModule;
        #endregion

        #region Public methods
        
        /// <summary>
        ///     Base constructor for pipework application.
        /// </summary>
        /// <param name="pluginName">Name of the plugin so that common implementaions can
        /// be added from there.</param>
        public PipingApplication(string pluginName)
            : base(pluginName)
        {
        }

        public abstract List<BelviLixProjectSystem> GetPipingSystems();

        #region Pump specific

        public virtual void CommandInsertPumpProduct()
        {
            // Any exception in the insert flow is swallowed, so a failure ends the command with no
            // message to the user.
            try
            {
                var platformSettings = CustomerData.PlatformSettings;

                // Without platform settings the command quits before any data is read.
                if (platformSettings == null)
                {
                    return;
                }

                PumpPipeworkData data = PipingService.ReadPumpPipeData(GetPipingSystems());

                // Create view model for the dialog.
                PumpPipeworkSelectionViewModel viewModel = new PumpPipeworkSelectionViewModel(data);

                // When no data is read the dialog is skipped, and the view model built from null
                // still goes to the connection module.
                if (data != null)
                {
                    platformSettings.SetSystemTypeSpecificUnits(data.PumpSystemType);

                    // View model is created, then show UI.
                    PumpPipeworkSelectionView view = new PumpPipeworkSelectionView(ref viewModel);

                    // Show UI and insert products.
                    // Dialog result is have close action already triggered.
                    var result = view.ShowDialog();
                    // ShowDialog returns bool?; only an explicit false cancels, while a null
                    // result continues to insertion.
                    if (result == false)
                    {
                        return;
                    }
                }

                // Run insert product commands.
                BelviLix.Plugins.Models.Pump.Pump pump = PipingConnModule.StartInsertPumpOperation(viewModel);

                if (pump == null)
                {
                    return;
                }

                // When no data was read, data?. leaves the selected variant's SystemUniqueId null.
                pump.GetSelectedVariant().SystemUniqueId = data?.SystemUniqueId;
                var inserted = PipingService.InsertPump(pump);

                // A null or empty code means nothing was inserted, so no statistic is logged.
                if (!string.IsNullOrEmpty(inserted))
                {
                    AddStatistics(this, Plugins.Statistics.Action.Inserted, pump.GetProductCodeAll(), inserted, pump.StatisticsProductClass(), pump.StatisticsCustomClass());
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        ///     View pump product in a browser.
        /// </summary>
        public virtual void CommandViewPumpProduct(string userPrompt)
        {
            try
            {
                var selectedProduct = PipingService.PumpSelection(userPrompt);

                if (!string.IsNullOrEmpty(selectedProduct))
                {
                    var productUrl = GetProductHyperlink(selectedProduct);
                    if (!string.IsNullOrEmpty(productUrl))
                    {
                        Process.Start(productUrl);
                    }
                    else
                    {
                        // Thrown into the catch below, so a missing hyperlink is reported in the
                        // same message box as any other failure.
                        throw new Exception("Could not read product hyperlink.");
                    }
                }
            }
            catch (Exception ex)
            {
                string applicationName = CustomerData.ManufacturerName + " " + CustomerData.ApplicationName;
                MessageBox.Show("View product failed. " + ex.Message, applicationName, MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps a selected product code to its URL; a null or empty return is reported as a failed
        /// view.
        /// </summary>
        public abstract string GetProductHyperlink(string id);

        #endregion

        #endregion
    }
}

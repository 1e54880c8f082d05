/*
 * Defines the AutoCAD command GALSARENMollier, which sets up a product selection from the app's
 * shared settings and this feature's info, then opens the product browser. The command's outcome
 * follows the browse result. A canceled browse is treated as success, so the operation ends
 * unsuccessfully only when the browse result is missing or is neither Canceled nor Success.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Product;
using RenriRix.Data;
using RenriRix.Enums;

namespace DalneNex.Connect.AutoCAD.Generic.Commands
{
    public class Mollier : CommandBase, IConnectFeature
    {
        #region Properties

        public static string CommandName
        {
            get
            {
                return GetCommandName(typeof(Mollier));
            }
        }

        public override string CommandsName
        {
            get
            {
                return CommandName;
            }
        }

        protected override string AppName
        {
            get
            {
                // Reads the static settings, so this throws if GALSARENApp has not loaded them yet.
                return GALSARENApp.AllSettings.AppName;
            }
        }

        public static ConnectFeatureInfo FeatureInfo { get; set; }
        /// <summary>
        /// Instance wrapper over the static FeatureInfo: setting Info on any Mollier changes it for
        /// every instance and for the value AppSettings copies onto the ribbon button.
        /// </summary>
        public override ConnectFeatureInfo Info 
        { 
            get
            {
                return FeatureInfo;
            }

            set
            {
                FeatureInfo = value;
            }
        }

        #endregion

        #region Constructor

        public Mollier()
        {
            // Requires GALSARENApp.AllSettings and FeatureInfo to be set before any Mollier is
            // constructed.
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        #endregion

        #region Override methods

        [CommandMethod("GALSARENMollier")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            return productSelection.InitializeWithoutBelviLixCheck();
        }

        public override bool StartOperation(params object[] parameters)
        {
            productSelection.BrowseProducts();

            // Closing the browser counts as success: a Canceled result is rewritten to Success, so
            // the check below returns true.
            if (productSelection.BrowseResult?.Type == BrowseResultType.Canceled)
            {
                productSelection.BrowseResult.Type = BrowseResultType.Success;
            }

            // A null BrowseResult makes this comparison false, so the operation fails when the
            // browser produced no result.
            return productSelection.BrowseResult?.Type == BrowseResultType.Success;
        }

        #endregion
    }
}

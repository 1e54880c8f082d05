/*
 * Defines the AutoCAD command that exports a hood product through the BelviLix selection tool. The
 * constructor builds a ProductSelection from the shared app settings and the static feature info.
 * The two operation hooks then use it: the pre-operation hook initializes the selection, and the
 * main hook checks that BelviLix is loaded before starting the export.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.ACAD;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Models;

namespace DalneNex.Connect.AutoCAD.Bratano
{
    /// <summary>
    /// Derives from CommandBase, while the import and search commands derive from
    /// InsertCommandBase.
    /// </summary>
    public class ExportHood : CommandBase, IConnectFeature
    {
        #region Properties

        public static string CommandName => GetCommandName(typeof(ExportHood));

        public override string CommandsName => CommandName;

        protected override string AppName => GALSARENApp.AllSettings.AppName;
        public static ConnectFeatureInfo FeatureInfo { get; set; }
        /// <summary>
        /// The instance Info and the static FeatureInfo use the same storage, so every ExportHood
        /// instance shares the info that AppSettings assigns.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        #endregion
        public ExportHood() : base()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        #region Methods

        [CommandMethod("GALSARENBratanoHoodsExport")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            return productSelection.Initialize();
        }

        public override bool StartOperation(params object[] parameters)
        {
            var result = false;
            // Same BelviLix check as Import. When it fails, an error is shown and false is
            // returned.
            if (MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, useDefaultErrorMessage: true))
            {
                // The result is set to true as soon as this call returns without throwing; no
                // outcome of the export itself is read.
                productSelection.ExportProduct<KitchenHood>("Select a hood to export", "mchood");
                result = true;
            }
            else
            {
                ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixNotLoaded);
            }

            return result;
        }

        #endregion
    }
}

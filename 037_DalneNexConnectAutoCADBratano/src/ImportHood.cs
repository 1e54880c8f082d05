/*
 * Defines the AutoCAD command that imports a Bratano hood into the drawing. The main operation
 * hook checks that BelviLix is loaded, collects the ventilation systems from CADSystemsService and
 * hands them to ProductSelection.ImportHood. The post-operation hook does nothing and reports
 * success.
 */
using System.Windows.Controls;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.ACAD;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Bratano
{
    public class ImportHood : InsertCommandBase, IConnectFeature
    {
        #region Properties

        public static string CommandName => GetCommandName(typeof(ImportHood));
        public override string CommandsName => CommandName;

        protected override string AppName => GALSARENApp.AllSettings.AppName;
        public static ConnectFeatureInfo FeatureInfo { get; set; }
        /// <summary>
        /// Maps onto the static FeatureInfo, so all ImportHood instances share the info that
        /// AppSettings assigned.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        #endregion
        public ImportHood() : base()
        {
            // Needs GALSARENApp.AllSettings to be loaded. Info passes in whatever FeatureInfo holds at
            // construction time.
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        #region Methods

        [CommandMethod("GALSARENBratanoHoodsImport")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartOperation(params object[] parameters)
        {
            var result = false;
            // If BelviLix is not loaded, an error is shown and false is returned. All three
            // commands pass the same value here.
            if (MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, useDefaultErrorMessage: true))
            {
                // The systems are fetched anew on each run, so the import receives whatever
                // CADSystemsService returns at that moment.
                var systems = CADSystemsService.GetVentilationSystems();

                productSelection.ImportHood(systems);
                // Success here only means that ImportHood returned without throwing; its outcome
                // is not checked.
                result = true;
            }
            else
            {
                ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixNotLoaded);
            }

            return result;
        }

        /// <summary>
        /// Always returns true, so all the work and its outcome belong to StartOperation.
        /// </summary>
        public override bool StartPostOperation(params object[] parameters) => true;

        #endregion
    }
}

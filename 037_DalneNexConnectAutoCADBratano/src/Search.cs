/*
 * Defines the AutoCAD command that opens the Bratano selection tool and inserts the chosen hood.
 * Unlike the import and export commands, it does its work in the post-operation hook. After the
 * BelviLix check it gathers the ventilation systems and returns whatever InsertHoodProduct
 * reports, so the command's result follows the insertion.
 */
using System.Windows.Controls;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.ACAD;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Models;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Enums;

namespace DalneNex.Connect.AutoCAD.Bratano
{
    public class Search : InsertCommandBase, IConnectFeature
    {
        #region Properties

        public static string CommandName => GetCommandName(typeof(Search));

        public override string CommandsName => CommandName;

        protected override string AppName => GALSARENApp.AllSettings.AppName;
        public static ConnectFeatureInfo FeatureInfo { get; set; }
        /// <summary>
        /// Shares storage with the static FeatureInfo set in AppSettings, which the constructor
        /// passes into ProductSelection.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        #endregion

        public Search() : base()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        #region Methods

        [CommandMethod("GALSARENBratanoHoods")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            var result = false;
            // Unlike Import and Export, no extra error is shown when BelviLix is missing. The
            // method only returns false.
            if (MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, useDefaultErrorMessage: true))
            {
                var systems = CADSystemsService.GetVentilationSystems();

                // The method's result is exactly what InsertHoodProduct returns, and no further
                // checks follow.
                result = productSelection.InsertHoodProduct(systems);

            }

            return result;
        }

        #endregion
    }
}

/*
 * Handles the radiator insert command. Before the operation it checks that the project has at
 * least one heating system and tries to read a system id from one selected pipe or open end. It
 * then stores the project's systems and radiator settings on productSelection as OperationData.
 * After the operation it checks that productSelection holds product data, runs the base insert and
 * then calls AcadCommand.MagiInstallRadiator. Feature info is kept in a static property, so every
 * instance shares it.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.TorleTro.CLI;
using BelviLix.Plugins.Utils;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Conversions;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Product;
using RenriRix.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DalneNex.Connect.AutoCAD.Bratevel.Commands
{
    // The one ACADUtils of the Connect code (031) and the System exception.
    using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
    using Exception = System.Exception;

    /// <summary>
    /// Radiator insert command.
    /// </summary>
    public sealed class Insert : InsertCommandBase
    {
        /// <summary> Command name. </summary>
        public static string CommandName => GetCommandName(typeof(Insert));

        /// <inheritdoc/>
        public override string CommandsName => CommandName;

        /// <summary> Feature info. </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        /// <inheritdoc/>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        /// <inheritdoc/>
        protected override string AppName => GALSARENApp.AllSettings.AppName;

        /// <inheritdoc/>
        public Insert()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
            // Setting CollectObjectHandles dereferences Info, so the static FeatureInfo must be
            // non-null by this point or the constructor throws.
            Info.CollectObjectHandles = true;
        }

        /// <inheritdoc/>
        [CommandMethod("MCCALINS", CommandFlags.UsePickSet)]
        public override void Execute()
        {
            base.Execute();
        }

        /// <inheritdoc/>
        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                // When Initialize fails, the command stops before any project or selection checks.
                if (!productSelection.Initialize(parameters)) { return false; }

                //get BelviLix heating systems
                List<BelviLixProjectSystem> projHeatingSystems = MCUtils.GetPipingHeatingAndCoolingSystems();
                // Only systems of type Heating count, so a project that has only cooling systems
                // stops here with a notice.
                if (!projHeatingSystems.Exists(sys => sys.PipeSystemType == PipeSystemType.Heating))
                {
                    MessageBox.Show("BelviLix heating systems not found. At least one heating system is needed for insert operation.", AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                //export to magi instance tagging fails -> use magi com directly
                MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
                string selectedHandle;
                // A single preselected object is used directly. Otherwise the user is prompted,
                // and a cancelled prompt or any count other than exactly one leaves no handle, so
                // no system id is read.
                if (!ACADUtils.SingleObjectSelected(out selectedHandle))
                {
                    SelectObjectsRetVal selectionOutcome = SelectObjectsRetVal.None;
                    var selectedHandles = ACADUtils.SelectObjects("Select one heating pipe for BelviLix system reading, ESC to skip selection", ref selectionOutcome, true);
                    if (selectionOutcome == SelectObjectsRetVal.OK && selectedHandles.Count == 1)
                    {
                        selectedHandle = selectedHandles.First();
                    }
                }

                //read system id from belvilix comdata
                string selectedSystemId = string.Empty;
                if (!string.IsNullOrEmpty(selectedHandle))
                {
                    // Only parts matching "Pipe" or "Open end" supply a system id. Any other
                    // selected object leaves the id empty.
                    if (magiCom.IsPartOfName(selectedHandle, new List<string> { "Pipe", "Open end" }))
                    {
                        selectedSystemId = magiCom.GetPartSystemId(selectedHandle);
                    }
                }

                object operationObj = projHeatingSystems.PipingHeatingSystems("AutoCAD");
                object settingsObj = MCUtils.GetPipingProjectHeatingRadiatorRoomTemperature().ProjectPipingHeatingRadiator();
                // The anonymous object gets a SelectedSystemId property only when an id was read.
                // Without one, the property is absent rather than set to an empty string.
                if (string.IsNullOrEmpty(selectedSystemId))
                {
                    productSelection.OperationData = new { Systems = operationObj, Settings = settingsObj };
                }
                else
                {
                    productSelection.OperationData = new { Systems = operationObj, Settings = settingsObj, SelectedSystemId = selectedSystemId };
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure here ends the pre-operation with false and shows no message, unlike
                // the post-operation, which reports its exception.
                return false;
            }
        }
        /// <inheritdoc/>
        public override bool StartPostOperation(params object[] parameters)
        {
            try
            {
                // Missing product data ends quietly. The checks below throw instead, so the catch
                // shows their message to the user.
                if (productSelection.ProductDataSet == null || !productSelection.ProductDataSet.HasProductDatas()) { return false; }

                if (!productSelection.ProductDataSet.ProductDataList.Any()) { throw new Exception("No products for insert operation."); }
                if (!base.StartPostOperation(parameters)) { throw new Exception("Product insert to project failed."); }

                // The radiator install step runs only after the base insert has succeeded.
                AcadCommand.MagiInstallRadiator();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}

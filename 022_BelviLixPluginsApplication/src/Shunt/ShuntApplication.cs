/*
 * Runs shunt-unit commands on a drawing: insert, update, recalculate, mirror, copy and view.
 * Subclasses supply the heating and cooling system lists and the primary-system choice. A static
 * ShuntService reads circuit data and writes shunts. One of two connection modules, picked by
 * whether webApp is 1, produces the calculated shunts. Recalculation keeps belviLixShuntList,
 * recalcShuntList and calcReportList as instance state, so UpdateRecalculatedShunts, handed to the
 * report dialog as a delegate, can pair them by index. ShuntConnectionModule declares the three
 * module operations and builds the XML input from both circuits.
 */
using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Services;
using BelviLix.Plugins.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelviLix.Plugins.Application.Shunt
{
    using Models = BelviLix.Plugins.Models;
    /// <summary>
    /// Base for platform-specific shunt applications. Each command stops at the first step that
    /// yields null, an empty selection or a failed check.
    /// </summary>
    public abstract class ShuntApplication : BasePluginApplication
    {
        #region BelviLix Functions

        /// <summary>
        /// Static, so every instance and subclass shares one service. Commands call it without a
        /// null check, so it must be assigned before any command runs.
        /// </summary>
        protected static ShuntService ShuntService { get; set; }

        /// <summary>
        /// Used when webApp is 1. Insert reaches it through ?., so a null module just ends the
        /// insert, but update and recalculate call it directly.
        /// </summary>
        protected ShuntConnectionModule ShuntConnModulePrimary { get; set; }

        /// <summary>
        /// Used for any webApp value other than 1.
        /// </summary>
        protected ShuntConnectionModule ShuntConnModuleSecondary { get; set; }

        #endregion

        #region Private Instance Variables

        /// <summary>
        /// Shunts gathered and refreshed by CommandRecalculate. Position i here matches position i
        /// in recalcShuntList and calcReportList.
        /// </summary>
        private Models.Shunt.Shunts belviLixShuntList;
        /// <summary>
        /// Shunts returned by the module's recalculate operation. They are processed only when
        /// their count equals the count of belviLixShuntList.
        /// </summary>
        private List<Models.Shunt.Shunt> recalcShuntList;
        /// <summary>
        /// Report rows built from recalcShuntList in the same order. UpdateRecalculatedShunts
        /// writes statuses into them and returns them.
        /// </summary>
        private List<CalculationReportItem> calcReportList;

        #endregion

        /// <summary>
        /// Matches UpdateRecalculatedShunts and is passed to CalculationReportDialog, so the
        /// drawing update is reached from the dialog.
        /// </summary>
        public delegate List<CalculationReportItem> DrawingUpdater();

        public ShuntApplication(string pluginName) : base(pluginName)
        {
        }

        #region BelviLix Command Methods

        #region CommandInsert

        /// <summary>
        /// Gathers systems and lets the subclass pick the primary ones, then reads both circuits
        /// and asks the chosen module for a shunt. It copies system IDs and temperatures onto that
        /// shunt and inserts it. Statistics are logged only when InsertShunt returns true.
        /// </summary>
        public virtual void CommandInsert(int webApp = 1)
        {
            #region Gets systems

            List<BelviLixProjectSystem> systems1 = new List<BelviLixProjectSystem>();
            List<BelviLixProjectSystem> systems2 = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);

            #endregion

            #region BelviLix primary system

            List<string> selectedSystemIds = PrimarySystemSelection(systems1, systems2);
            // An empty selection ends the command silently, with no message.
            if (selectedSystemIds.Count < 1)
            {
                return;
            }

            PrimaryCircuit primCircuit = ShuntService.ReadPrimaryCircuitDataFromSystem(systems1, systems2, selectedSystemIds);
            if (primCircuit == null)
            {
                return;
            }

            #endregion

            #region Revit secondary system

            SecondaryCircuit secCircuit = ShuntService.ReadSecCircuitPipeData(systems1, systems2);
            if (secCircuit == null)
            {
                return;
            }

            #endregion

            #region Insert shunt

            primCircuit.CalculateFlow(secCircuit);

            Models.Shunt.Shunt belviLixShunt;

            if (webApp == 1)
            {
                belviLixShunt = ShuntConnModulePrimary?.StartInsertOperation(primCircuit, secCircuit);
            }
            else
            {
                belviLixShunt = ShuntConnModuleSecondary?.StartInsertOperation(primCircuit, secCircuit);
            }

            if (belviLixShunt == null)
            {
                return;
            }

            // The shunt comes back from the module, so the drawing's system IDs and temperatures
            // are copied onto it before it is inserted.
            SetShuntSystemIDsAndTemperatures(ref belviLixShunt, primCircuit, secCircuit);

            if (ShuntService.InsertShunt(belviLixShunt))
            {
                AddStatistics(this, Statistics.Action.Inserted, belviLixShunt.ProductCode, belviLixShunt.ProductCode, belviLixShunt.StatisticsProductClass(), belviLixShunt.StatisticsCustomClass());
            }

            #endregion
        }

        #endregion

        #region CommandUpdate

        /// <summary>
        /// Checks systems and balance, sets the primary pressure requirement when needed and
        /// refreshes the shunt from the drawing. It then gets the module's shunt and carries IDs,
        /// temperatures and the SID token onto it, replaces or updates it in the drawing and
        /// reports the outcome.
        /// </summary>
        public virtual void CommandUpdate(Models.Shunt.Shunt belviLixShunt = null, int webApp = 1, string userPrompt = null)
        {
            if (belviLixShunt == null)
            {
                return;
            }

            #region Gets BelviLix systems

            List<BelviLixProjectSystem> systems1 = new List<BelviLixProjectSystem>();
            List<BelviLixProjectSystem> systems2 = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);

            if (!CheckSystemsExistence(systems1, systems2))
            {
                return;
            }

            #endregion

            #region Checks if shunt circuits are balanced and resolves Q-model parameters

            // Balance is checked on the shunt as passed in, before UpdateShuntData refreshes it
            // from the drawing.
            if (!ShuntPrimaryCircuitBalanced(belviLixShunt) || !ShuntSecondaryCircuitBalanced(belviLixShunt))
            {
                MessageBox.Show("Primary and secondary circuit must be balanced before updating a shunt unit.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            #endregion

            #region Check primary pressure if needed

            if (belviLixShunt.IsElmevikShuntWithPressureReq())
            {
                // GetPrimarySystemPressure has already shown a message when it returns null, so
                // this path returns without another one.
                double? primSystemPressure = GetPrimarySystemPressure(belviLixShunt, systems1);

                if (!primSystemPressure.HasValue)
                {
                    return;
                }

                ShuntService.UpdateShuntPressureReq(ref belviLixShunt, primSystemPressure);
            }

            #endregion

            #region Updates shunt data

            ShuntService.UpdateShuntData(ref belviLixShunt, systems1, systems2);              // Update properly attached BelviLix pressures

            Models.Shunt.Shunt customerShunt;

            if (webApp == 1)
            {
                customerShunt = ShuntConnModulePrimary.StartUpdateOperation(belviLixShunt);   // Update flow and pressures based on customer report
            }
            else
            {
                customerShunt = ShuntConnModuleSecondary.StartUpdateOperation(belviLixShunt); // Update flow and pressures based on customer report
            }

            if (customerShunt == null)
            {
                return;
            }

            SetShuntSystemIDsAndTemperatures(ref customerShunt, belviLixShunt.PrimCircuit, belviLixShunt.SecCircuit);
            // Gives the module's shunt the SID= token of the drawing shunt when it has none of its
            // own.
            UpdateShuntQModelParams(ref customerShunt, belviLixShunt);

            #endregion

            #region Update replace/insert to drawing

            MessageBoxImage belviLixMessageBoxImage = MessageBoxImage.Asterisk;
            // -1 marks failure and switches the icon to Hand. Any other code is cast straight to a
            // statistics action, so the service's codes must match that enum.
            int resultCode = ShuntService.UpdateSingleShunt(belviLixShunt, customerShunt, out string resultMessage);
            if (resultCode == -1)
            {
                belviLixMessageBoxImage = MessageBoxImage.Hand;
            }
            else
            {
                AddStatistics(this, (Statistics.Action)resultCode, customerShunt.ProductCode, customerShunt.ProductCode, customerShunt.StatisticsProductClass(), customerShunt.StatisticsCustomClass());
            }

            // Shown for success and failure alike, with the service's own message text.
            MessageBox.Show(resultMessage, "Update single shunt unit", MessageBoxButton.OK, belviLixMessageBoxImage);

            #endregion
        }

        #endregion

        #region CommandRecalculate

        /// <summary>
        /// Refreshes each given shunt from the drawing and stops if any is unbalanced. After the
        /// user confirms, it reads one primary pressure for the shunts that need it and hands the
        /// whole batch to RecalculateAndProcessShunts.
        /// </summary>
        public virtual void CommandRecalculate(Models.Shunt.Shunts shunts = null, int webApp = 1, string userPrompt = null)
        {
            if (shunts == null)
            {
                return;
            }

            // Rebuilt on every call, so shunts from an earlier recalculation never mix into this
            // batch.
            belviLixShuntList = new Models.Shunt.Shunts();
            // Counts shunts of either pressure-needing kind. One or more adds a note to the
            // confirmation and triggers the pressure read below.
            int galbenixShuntWithoutMainPumpCounter = 0;

            #region Gets BelviLix systems

            List<BelviLixProjectSystem> supplySystems = new List<BelviLixProjectSystem>();
            List<BelviLixProjectSystem> returnSystems = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref supplySystems, ref returnSystems);

            if (!CheckSystemsExistence(supplySystems, returnSystems))
            {
                return;
            }

            #endregion

            #region Updates shunt data

            foreach (Models.Shunt.Shunt quabezaShunt in shunts)
            {
                if (quabezaShunt.IsGalbenixShuntWithoutMainPump() || quabezaShunt.IsElmevikShuntWithPressureReq())
                {
                    galbenixShuntWithoutMainPumpCounter++;
                }

                // A local is needed for the ref call, and the shunt as UpdateShuntData leaves it
                // is what enters the list.
                Models.Shunt.Shunt belviLixShunt = quabezaShunt;
                ShuntService.UpdateShuntData(ref belviLixShunt, supplySystems, returnSystems);
                belviLixShuntList.Add(belviLixShunt);
            }

            #endregion

            #region Checks if shunt circuits are balanced and resolves Q-model parameters

            // A single unbalanced shunt cancels the whole batch.
            if (!CheckSystemsBalanceCalculation(belviLixShuntList))
            {
                return;
            }

            #endregion

            #region Recalculate and update

            // An empty input collection ends here with no prompt.
            if (belviLixShuntList.Any())
            {
                string galbenixShuntWithoutMainPumpInformation = string.Empty;
                if (galbenixShuntWithoutMainPumpCounter >= 1)
                {
                    galbenixShuntWithoutMainPumpInformation = "The selection contains shunt(S) where primary circuit pressure is required as input for shunt recalculation. " +
                                                           "Please proceed by selecting the outermost parts of the primary system supply and return pipes.";
                }

                // With 3 shunts the text starts "3 shunt units selected for recalculation."; with
                // 1 the trailing s is dropped.
                MessageBoxResult okCancel = MessageBox.Show(belviLixShuntList.Count + " shunt unit" + (belviLixShuntList.Count > 1 ? "s" : string.Empty) +
                                                            " selected for recalculation." + galbenixShuntWithoutMainPumpInformation, "Shunt recalculate operation", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                if (okCancel != MessageBoxResult.OK)
                {
                    return;
                }

                if (galbenixShuntWithoutMainPumpCounter >= 1)
                {
                    // One pressure is read for the whole batch and applied to each shunt that
                    // needs it.
                    double? primSysPressure = ShuntService.ReadPrimCircuitPipeData(supplySystems);
                    if (!primSysPressure.HasValue)
                    {
                        return;
                    }

                    // A shunt that matches both predicates is updated twice with the same value.
                    foreach (Models.Shunt.Shunt shunt in belviLixShuntList.Where(shunt => shunt.IsGalbenixShuntWithoutMainPump()))
                    {
                        Models.Shunt.Shunt belviLixShunt = shunt;
                        ShuntService.UpdateShuntPressureReq(ref belviLixShunt, primSysPressure.Value);
                    }

                    foreach (Models.Shunt.Shunt shunt in belviLixShuntList.Where(shunt => shunt.IsElmevikShuntWithPressureReq()))
                    {
                        Models.Shunt.Shunt belviLixShunt = shunt;
                        ShuntService.UpdateShuntPressureReq(ref belviLixShunt, primSysPressure.Value);
                    }
                }

                // Works on belviLixShuntList; later steps pair results with it by index.
                RecalculateAndProcessShunts(webApp);
            }

            #endregion
        }

        #endregion

        #region CommandMirror

        /// <summary>
        /// Swaps the side token in QModelParams and replaces the unit in the drawing. Any exception
        /// along the way ends in one generic failure message.
        /// </summary>
        public virtual void CommandMirror(Models.Shunt.Shunt originalShunt = null, string userPrompt = null)
        {
            try
            {
                if (originalShunt == null)
                {
                    return;
                }

                Models.Shunt.Shunt mirroredShunt = originalShunt;

                // If SID=L appears, every occurrence becomes SID=R. Otherwise every SID=R becomes
                // SID=L. Empty params, or params with neither token, go to ReplaceShuntUnit
                // unchanged.
                if (!string.IsNullOrEmpty(mirroredShunt.QModelParams))
                {
                    if (mirroredShunt.QModelParams.Contains("SID=L"))
                    {
                        mirroredShunt.QModelParams = mirroredShunt.QModelParams.Replace("SID=L", "SID=R");
                    }
                    else if (mirroredShunt.QModelParams.Contains("SID=R"))
                    {
                        mirroredShunt.QModelParams = mirroredShunt.QModelParams.Replace("SID=R", "SID=L");
                    }
                }

                ShuntService.ReplaceShuntUnit(originalShunt, mirroredShunt);
            }
            catch
            {
                string pluginTitle = CustomerData.ApplicationName + " " + CustomerData.PluginAppVersion.ToStringType(".");
                MessageBox.Show("Shunt mirror operation failed.", pluginTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        #region CommandCopy

        /// <summary>
        /// Reopens the copy dialog until the user cancels. Each accepted dialog inserts another
        /// copy with a new ProductId and the chosen secondary systems and user code.
        /// </summary>
        public virtual void CommandCopy(Models.Shunt.Shunt copiedShunt = null, string userPrompt = null)
        {
            if (copiedShunt == null)
            {
                return;
            }

            // Kept so that each pass resets UserCode and opens the dialog with the source's code,
            // not the last copy's.
            string originalUserCode = copiedShunt.UserCode;
            // Looked up only while still empty. Once found, the defaults stay fixed even though
            // later passes change copiedShunt's secondary IDs.
            string defaultSecSupplySystemID = string.Empty, defaultSecReturnSystemID = string.Empty;

            while (true)
            {
                #region Gets BelviLix systems

                List<BelviLixProjectSystem> supplySystems = new List<BelviLixProjectSystem>();
                List<BelviLixProjectSystem> returnSystems = new List<BelviLixProjectSystem>();
                // Systems are read again on every pass of the loop.
                GetHeatingAndCoolingSystems(ref supplySystems, ref returnSystems);

                #endregion

                if (!string.IsNullOrEmpty(copiedShunt.SecCircuit.SystemId1) && string.IsNullOrEmpty(defaultSecSupplySystemID))
                {
                    // Holds the matching system's ToString text, or null when no supply system has
                    // that ID, in which case the next pass tries again.
                    defaultSecSupplySystemID = supplySystems.FirstOrDefault(system => system.ID == copiedShunt.SecCircuit.SystemId1)?.ToString();
                }

                if (!string.IsNullOrEmpty(copiedShunt.SecCircuit.SystemId2) && string.IsNullOrEmpty(defaultSecReturnSystemID))
                {
                    defaultSecReturnSystemID = returnSystems.FirstOrDefault(system => system.ID == copiedShunt.SecCircuit.SystemId2)?.ToString();
                }

                #region Copies shunt

                copiedShunt.UserCode = originalUserCode;
                CopyShuntDialog copyShuntDialog = new CopyShuntDialog(CustomerData.ApplicationName, defaultSecSupplySystemID, defaultSecReturnSystemID,
                                                                     supplySystems, returnSystems, originalUserCode, originalUserCode);

                copyShuntDialog.ShowDialog();
                if (copyShuntDialog.DialogResult == true)
                {
                    copiedShunt.SecCircuit.SystemId1 = copyShuntDialog.SelectedSecSupCircuitSystemId;
                    copiedShunt.SecCircuit.SystemId2 = copyShuntDialog.SelectedSecRetCircuitSystemId;

                    copiedShunt.UserCode = copyShuntDialog.SelectedUserCode;
                    // A new ProductId per pass makes each insert a separate unit, although the
                    // same shunt object is reused.
                    copiedShunt.ProductId = Models.Shunt.Shunt.NewId();

                    if (ShuntService.InsertShunt(copiedShunt))
                    {
                        AddStatistics(this, Statistics.Action.Inserted, copiedShunt.ProductCode, copiedShunt.ProductCode, copiedShunt.StatisticsProductClass(), copiedShunt.StatisticsCustomClass());
                    }
                }
                else
                {
                    // Any dialog result other than true is the only way out of the loop.
                    break;
                }

                #endregion
            }
        }

        #endregion

        #region CommandView

        public virtual void CommandView(Models.Shunt.Shunt shunt = null, string userPrompt = null)
        {
            if (shunt == null)
            {
                return;
            }

            // Shows the shunt's ProductInfo in a modal dialog.
            ViewDataDialog viewDataDialog = new ViewDataDialog(CustomerData.ApplicationName, CustomerData.Logo, shunt.ProductInfo);
            viewDataDialog.ShowDialog();
        }

        #endregion

        #endregion

        /// <summary>
        /// Writes the recalculated shunts to the drawing, maps each result code to a report status
        /// and logs statistics for non-negative codes. It relies on the three lists set by
        /// RecalculateAndProcessShunts.
        /// </summary>
        public List<CalculationReportItem> UpdateRecalculatedShunts()
        {
            List<int> updateResults = ShuntService.UpdateMultipleShunts(belviLixShuntList, recalcShuntList);

            #region Update status in the report

            // Position i of updateResults, calcReportList and recalcShuntList refers to the same
            // shunt. -2 clears the status, and codes other than -2, -1, 2 and 3 leave it
            // untouched.
            for (int i = 0; i < updateResults.Count; i++)
            {
                switch (updateResults[i])
                {
                    case -2:
                        calcReportList[i].UpdateStatus = string.Empty; ;
                        break;
                    case -1:
                        calcReportList[i].UpdateStatus = "Failed";
                        break;
                    case 2:
                        calcReportList[i].UpdateStatus = "Replaced";
                        break;
                    case 3:
                        calcReportList[i].UpdateStatus = "Updated";
                        break;
                }
            }

            #endregion

            for (int index = 0; index < updateResults.Count; index++)
            {
                // Results [3, -1, 2] log statistics for shunts 0 and 2 only, with actions cast
                // from 3 and 2.
                if (updateResults[index] >= 0)
                {
                    AddStatistics(this, (Statistics.Action)updateResults[index], recalcShuntList[index].ProductCode, recalcShuntList[index].ProductCode, recalcShuntList[index].StatisticsProductClass(), recalcShuntList[index].StatisticsCustomClass());
                }
            }

            return calcReportList;
        }

        #region Private Methods

        #region Get systems

        /// <summary>
        /// Fills both lists in place. Recalculate and copy treat the first as supply systems and
        /// the second as return systems.
        /// </summary>
        public abstract void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2);

        #endregion

        #region Systems existence check

        /// <summary>
        /// On Revit both lists must be non-empty, elsewhere only the first. A failure shows one
        /// message and returns false.
        /// </summary>
        private bool CheckSystemsExistence(List<BelviLixProjectSystem> supplySystems, List<BelviLixProjectSystem> returnSystems)
        {
            bool success = true;

            if (CustomerData.PlatformSettings.IsRevit)
            {
                if (supplySystems.Count == 0 || returnSystems.Count == 0)
                    success = false;
            }
            else
            {
                if (supplySystems.Count == 0)
                    success = false;
            }

            if (!success)
            {
                MessageBox.Show("No heating or cooling systems detected.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return success;
        }

        #endregion

        #region Checks if shunt circuits are balanced

        /// <summary>
        /// Stops at the first unbalanced shunt, so at most one message is shown.
        /// </summary>
        private bool CheckSystemsBalanceCalculation(Models.Shunt.Shunts shunts)
        {
            foreach (Models.Shunt.Shunt shunt in shunts)
            {
                if (!ShuntPrimaryCircuitBalanced(shunt) || !ShuntSecondaryCircuitBalanced(shunt))
                {
                    MessageBox.Show("Primary and secondary circuits must be balanced" + "\r\n" + "before recalculating shunt units.", "Shunt recalculate operation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Primary system selection

        /// <summary>
        /// Returns the chosen system IDs. An empty list cancels the insert.
        /// </summary>
        public abstract List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);

        #endregion

        #region Primary pressure resolving

        /// <summary>
        /// Returns null without a message for shunts that need no pressure. It also returns null,
        /// but with a message, when the pipe data gives no pressure.
        /// </summary>
        private double? GetPrimarySystemPressure(Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> systems)
        {
            if (!shunt.IsElmevikShuntWithPressureReq())
            {
                return null;
            }

            double? primSystemPressure = ShuntService.ReadPrimCircuitPipeData(systems);
            if (!primSystemPressure.HasValue)
            {
                MessageBox.Show("Cannot resolve primary system pressure.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return primSystemPressure;
        }

        #endregion

        #region Inserting, updating, replacing and recalculate shunts

        /// <summary>
        /// Sends the whole batch to the chosen module. Only when one result comes back per input
        /// shunt does it patch the results, build the report and open the report dialog. Otherwise
        /// a resultCode of zero or below shows a failure message, and a positive one ends silently.
        /// </summary>
        private void RecalculateAndProcessShunts(int webApp = 1)
        {
            int resultCode = 0;
            string requestMessage = string.Empty;

            if (webApp == 1)
            {
                recalcShuntList = ShuntConnModulePrimary.StartRecalculateOperation(belviLixShuntList, ref resultCode, ref requestMessage);
            }
            else
            {
                recalcShuntList = ShuntConnModuleSecondary.StartRecalculateOperation(belviLixShuntList, ref resultCode, ref requestMessage);
            }

            // The index pairing below depends on this count match. For example, 4 inputs and 3
            // results fall to the else branch.
            if (recalcShuntList != null && (recalcShuntList.Count != 0 && (recalcShuntList.Count == belviLixShuntList.Count)))
            {
                #region Customize pre-definitions

                for (int index = 0; index < recalcShuntList.Count; index++)
                {
                    Models.Shunt.Shunt recalcShunt = recalcShuntList[index];
                    // Copies IDs, temperatures and the SID token from the input shunt at the same
                    // position.
                    SetShuntSystemIDsAndTemperatures(ref recalcShunt, belviLixShuntList[index].PrimCircuit, belviLixShuntList[index].SecCircuit);
                    UpdateShuntQModelParams(ref recalcShunt, belviLixShuntList[index]);
                    recalcShuntList[index] = recalcShunt;
                }

                #endregion

                // Builds calcReportList, which the dialog shows and UpdateRecalculatedShunts later
                // fills with statuses.
                GenerateCalculationReport(ref recalcShuntList, belviLixShuntList);

                DrawingUpdater drawUpdater = UpdateRecalculatedShunts;             // Prepare delegate for calling method after dialog closed.
                CalculationReportDialog calculationReportDialog = new CalculationReportDialog(CustomerData.Logo, calcReportList, drawUpdater);
                calculationReportDialog.ShowDialog();
            }
            else
            {
                // resultCode is set to -1 before display, so the message reads Code: -1.
                if (resultCode <= 0)
                {
                    resultCode = -1;
                    MessageBox.Show($"Recalculate operation failed.{Environment.NewLine}Code: {resultCode}{Environment.NewLine}Message: All shunts not recalculated.", "Shunt recalculate operation", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Builds one report row per recalculated shunt, in list order. The ref parameter is only
        /// read.
        /// </summary>
        private void GenerateCalculationReport(ref List<Models.Shunt.Shunt> recalculatedShunts, List<Models.Shunt.Shunt> originalShunts)
        {
            calcReportList = new List<CalculationReportItem>();
            foreach (Models.Shunt.Shunt recalculatedShunt in recalculatedShunts)
            {
                CalculationReportItem repItem = new CalculationReportItem
                {
                    ProductCode = recalculatedShunt.ProductCode,
                    UserCode = recalculatedShunt.UserCode,
                };

                // Success and Warning rows read "Unit data update" when ProductDataComparison with
                // the original at the same position is true, and "Unit replacement" otherwise.
                // Error rows ask for the update command. Any other CalcStatus leaves both fields
                // unset.
                switch (recalculatedShunt.CalcStatus)
                {
                    case 0:    // CalcStatus.Success
                        repItem.CalcStatus = "Success";
                        repItem.OperType = recalculatedShunt.ProductDataComparison(originalShunts[recalculatedShunts.IndexOf(recalculatedShunt)]) ? "Unit data update" : "Unit replacement";
                        break;
                    case 1:    // CalcStatus.Error
                        repItem.CalcStatus = "Error";
                        repItem.OperType = "Please run update command";
                        break;
                    case 2:    // CalcStatus.Warning
                        repItem.CalcStatus = "Warning";
                        repItem.OperType = recalculatedShunt.ProductDataComparison(originalShunts[recalculatedShunts.IndexOf(recalculatedShunt)]) ? "Unit data update" : "Unit replacement";
                        break;
                }

                calcReportList.Add(repItem);
            }
        }

        #endregion
        #region Shunt Checks

        /// <summary>
        /// Only shunts flagged IsGalbenixShuntWithoutMainPump are checked, and they need positive
        /// primary flow and driving pressure. All other shunts pass.
        /// </summary>
        private bool ShuntPrimaryCircuitBalanced(Models.Shunt.Shunt shunt)
        {
            if (shunt.IsGalbenixShuntWithoutMainPump())
            {
                if (shunt.PrimCircuit.Flow_ls <= 0)
                {
                    return false;
                }

                if (shunt.PrimCircuit.DrivingPressure_Pa <= 0 || shunt.PrimCircuit.Flow_ls <= 0)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Needs both secondary pressure drop and flow above zero. For example, 0.5 l/s with a 0 Pa
        /// drop fails.
        /// </summary>
        private bool ShuntSecondaryCircuitBalanced(Models.Shunt.Shunt shunt)
        {
            if (shunt.SecCircuit.PressureDrop_pa <= 0 || shunt.SecCircuit.Flow_ls <= 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private Property Update Functions

        /// <summary>
        /// Overwrites the four system IDs and four temperatures on the shunt's two circuits. All
        /// other circuit data is left as it was.
        /// </summary>
        private void SetShuntSystemIDsAndTemperatures(ref Models.Shunt.Shunt customerShunt, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit)
        {
            customerShunt.PrimCircuit.SystemId1 = primCircuit.SystemId1;
            customerShunt.PrimCircuit.SystemId2 = primCircuit.SystemId2;
            customerShunt.SecCircuit.SystemId1 = secCircuit.SystemId1;
            customerShunt.SecCircuit.SystemId2 = secCircuit.SystemId2;

            customerShunt.PrimCircuit.TempSupply = primCircuit.TempSupply;
            customerShunt.PrimCircuit.TempReturn = primCircuit.TempReturn;
            customerShunt.SecCircuit.TempSupply = secCircuit.TempSupply;
            customerShunt.SecCircuit.TempReturn = secCircuit.TempReturn;
        }

        /// <summary>
        /// Copies the six characters from the first "SID=" in the source. For example, source
        /// "A=1;SID=L;B=2" and target "T=3" give "SID=L;T=3". A target that already has SID= is
        /// left alone.
        /// </summary>
        private void UpdateShuntQModelParams(ref Models.Shunt.Shunt customerShunt, Models.Shunt.Shunt belviLixShunt)
        {
            if (!customerShunt.QModelParams.Contains("SID=") && belviLixShunt.QModelParams.Contains("SID="))
            {
                customerShunt.QModelParams = customerShunt.QModelParams.Insert(0, belviLixShunt.QModelParams.Substring(belviLixShunt.QModelParams.IndexOf("SID=", StringComparison.Ordinal), "SID=X;".Length));
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Contract for the module that calculates shunts. Callers treat a null shunt, or a null, empty
    /// or size-mismatched list, as a failure.
    /// </summary>
    public abstract class ShuntConnectionModule : BaseConnectionModule
    {
        #region Start Operations

        public abstract Models.Shunt.Shunt StartInsertOperation(PrimaryCircuit primCircuit, SecondaryCircuit secCircuit);
        public abstract Models.Shunt.Shunt StartUpdateOperation(Models.Shunt.Shunt shunt);
        /// <summary>
        /// resCode and resMsg carry status out. The caller shows a failure message only when
        /// resCode is zero or below.
        /// </summary>
        public abstract List<Models.Shunt.Shunt> StartRecalculateOperation(Models.Shunt.Shunts shunts, ref int resCode, ref string resMsg);

        #endregion

        #region XML

        /// <summary>
        /// Writes one input_params element holding the plugin version, both circuits' temperatures
        /// and flows, and the secondary pressure drop. Temperatures go in as their existing text.
        /// Flows and the drop use invariant culture, so 0.25 stays "0.25" under a comma-decimal
        /// locale.
        /// </summary>
        public virtual string GenerateInputXml(PrimaryCircuit primCircuit, SecondaryCircuit secCircuit, bool omitDeclaration = false, System.Xml.ConformanceLevel conformanceLevel = System.Xml.ConformanceLevel.Document, System.Text.Encoding encoding = null)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb, new System.Xml.XmlWriterSettings { Encoding = encoding ?? System.Text.Encoding.UTF8, OmitXmlDeclaration = omitDeclaration, ConformanceLevel = conformanceLevel }))
            {
                writer.WriteStartElement("input_params");

                writer.WriteElementString("plugin_ver", CustomerSpecificData.PluginAppVersion.ToStringType(string.Empty, 2));

                writer.WriteElementString("prim_temp_sup_c", primCircuit.TempSupply);
                writer.WriteElementString("prim_temp_ret_c", primCircuit.TempReturn);
                writer.WriteElementString("prim_flow_ls", primCircuit.Flow_ls.ToString(System.Globalization.CultureInfo.InvariantCulture));

                writer.WriteElementString("sec_temp_sup_c", secCircuit.TempSupply);
                writer.WriteElementString("sec_temp_ret_c", secCircuit.TempReturn);
                writer.WriteElementString("sec_flow_ls", secCircuit.Flow_ls.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString("sec_dp_pa", secCircuit.PressureDrop_pa.ToString(System.Globalization.CultureInfo.InvariantCulture));

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            return sb.ToString();
        }

        #endregion
    }
}

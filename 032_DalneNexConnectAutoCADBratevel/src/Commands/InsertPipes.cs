/*
 * Inserts supply and return pipes for selected radiators that have connection sets. The
 * pre-operation gathers radiator handles from a preselection or a prompt. It keeps only those
 * whose manufacturer attribute contains the configured manufacturer name and that report a
 * connection-set handle, mapping each radiator to its set. The operation shows a pipe-series
 * dialog with an added "Connection set size" choice. For each radiator it then builds horizontal
 * supply and return pipes around a chosen centre height and joins each one to its connection-set
 * port. SizeExists maps port diameters onto sizes the series offers, and the static
 * ShowPipeSizeMessage limits its notice to one per run.
 */
using BelviLix.Plugins;
using BelviLix.Plugins.CAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.ProductProperties;
using BelviLix.Plugins.Utils;
using DalneNex.Connect.AutoCAD.Bratevel.Views;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Product;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Runtime;

namespace DalneNex.Connect.AutoCAD.Bratevel.Commands
{
    // The one ACADUtils of the Connect code (031).
    using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

    /// <summary>
    /// Inserts connection pipes for bratevel radiators.
    /// </summary>
    public sealed class InsertPipes : InsertCommandBase
    {
        readonly MagiComUtils magiCom;

        /// <summary> Command name. </summary>
        public static string CommandName => GetCommandName(typeof(InsertPipes));

        ///<inheritdoc/>
        public override string CommandsName => CommandName;

        /// <summary> Feature info. </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        /// <inheritdoc/>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        /// <inheritdoc/>
        protected override string AppName => GALSARENApp.AllSettings.AppName;

        /// <summary> Dictionary is where key is radiator handle and value connection set handle </summary>
        Dictionary<string, string> RadiatorAndConnSetHandles { get; set; } = new Dictionary<string, string>();

        ///<inheritdoc/>
        public InsertPipes()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
            Info.CollectObjectHandles = false;

            // The instance is fetched once and used for every attribute read and pipe creation
            // this command makes.
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <inheritdoc/>
        [CommandMethod("MCCALINSP", CommandFlags.UsePickSet)]
        public override void Execute()
        {
            base.Execute();
        }

        /// <inheritdoc/>
        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                if (!productSelection.Initialize(parameters)) { return false; }

                // Clearing the map on each run stops radiators from a previous run of the same
                // instance from being piped again.
                RadiatorAndConnSetHandles.Clear();
                // Re-arming the static flag lets SizeExists show its size notice once per run.
                ShowPipeSizeMessage = true;

                AcadHandlesList handlesList;
                List<string> preselectedObjects;
                // A preselection of any number of objects is used as is. Otherwise the prompt lets
                // the user pick several radiators, with Enter to accept.
                if (ACADUtils.ObjectsSelected(out preselectedObjects))
                {
                    handlesList = new AcadHandlesList(preselectedObjects);
                }
                else
                {
                    SelectObjectsRetVal selectionOutcome = SelectObjectsRetVal.None;
                    handlesList = ACADUtils.SelectObjects("Select the radiators where the pipes should be inserted, Enter to accept, ESC to end command", ref selectionOutcome, false);
                }

                foreach (var handle in handlesList)
                {
                    //only allow interaction with radiators that have connectionsets
                    string partManufacturer = magiCom.GetPartAttribute<string>(handle, "/part/product/manufacturer");
                    // The manufacturer test is an ordinal, case-sensitive substring match, and a
                    // missing or empty attribute skips the handle.
                    if (!string.IsNullOrEmpty(partManufacturer) && partManufacturer.Contains(GALSARENApp.AllSettings.ManufacturerName))
                    {
                        string connSetHandle = magiCom.GetRadiatorConnectionSetHandle(handle);
                        if (!string.IsNullOrEmpty(connSetHandle))
                        {
                            // If a handle appears twice, Add throws, and the catch turns the whole
                            // pre-operation into false.
                            RadiatorAndConnSetHandles.Add(handle, connSetHandle);
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override bool StartOperation(params object[] parameters)
        {
            try
            {
                // With no qualifying radiators, the operation succeeds without showing the dialog
                // or creating any pipes.
                if (!RadiatorAndConnSetHandles.Any()) { return true; }

                List<MagiProjPipeSerie> projPipeSeries = MCUtils.GetProjectPipeSeries();
                foreach (var pipeSeries in projPipeSeries)
                {
                    // The pseudo-size is placed first in each series' size list so it shows as the
                    // first choice. Its name is not a number, so the integer fallback in
                    // SizeExists skips it.
                    List<MagiProjPipeSerieSize> tempSizes = new List<MagiProjPipeSerieSize>(pipeSeries.Sizes);
                    pipeSeries.Sizes.Clear();
                    pipeSeries.Sizes.Add(new MagiProjPipeSerieSize("Connection set size"));
                    pipeSeries.Sizes.AddRange(tempSizes);
                }
                PipeSelectionViewModel viewModel = new PipeSelectionViewModel(AppName, projPipeSeries);
                PipeSelectionView view = new PipeSelectionView(viewModel);
                // ShowDialog returns a nullable bool. Cancelling or closing the dialog skips all
                // pipe creation, and the method still returns true.
                var viewResult = view.ShowDialog();
                if (viewResult == true)
                {
                    // When the pseudo-size is chosen, each pipe takes its diameter from its
                    // connection-set port after passing through SizeExists. Otherwise the chosen
                    // size name is parsed as the diameter for every pipe.
                    bool useConnSetPipeSize = viewModel.SelectedPipeSeriesSize.Name.Equals("Connection set size");
                    //create supply pipes
                    foreach (var radiatorKeyValue in RadiatorAndConnSetHandles)
                    {
                        var radiatorHandle = radiatorKeyValue.Key;
                        var connSetHandle = radiatorKeyValue.Value;
                        //get connection set data
                        if (magiCom.GetConnectionSetSupplyPortData(connSetHandle, out Point3D supplyOrigin, out Vector3D supplyConnSetDir, out Vector3D supplyConnSetNormal, out double supplyDiameter))
                        {
                            // AngleBetween returns degrees, and rounding to whole degrees makes
                            // this true only within half a degree of straight down. For example,
                            // (0,0,-1) gives 0 and true, while (1,0,0) gives 90 and false. A
                            // radiator whose supply port data cannot be read gets no pipes at all,
                            // return pipes included.
                            bool connSetOpposite = Math.Round(Vector3D.AngleBetween(new Vector3D(0, 0, -1), supplyConnSetDir), 0) == 0;
                            if (useConnSetPipeSize) { supplyDiameter = SizeExists(supplyDiameter, viewModel); }
                            // int.Parse throws on a missing or non-integer B parameter, which
                            // aborts the whole run through the catch. The value is used as extra
                            // length along the radiator direction.
                            var radiatorHeight = int.Parse(new QModelParameters(magiCom.GetPartAttribute<string>(radiatorHandle, "/part/geometry/qmodel/parameters")).GetQModelParam("B"));
                            Vector3D radiatorDirection = magiCom.GetPartAttribute<Vector3D>(radiatorHandle, "/part/direction/wcs");
                            Vector3D upwardsNormal = magiCom.GetPartAttribute<Vector3D>(radiatorHandle, "/part/normal/wcs");
                            // double.Parse uses the current culture. Supply sits half the pipe
                            // distance above the centre level and return half below it: a centre
                            // of 300 and a distance of 100 give 350 for supply and 250 for return.
                            double supplyHeight = double.Parse(viewModel.PipesCenterHeightLevel) + double.Parse(viewModel.PipesDistance) / 2;
                            Point3D supplySegmentStart = new Point3D(supplyOrigin.X, supplyOrigin.Y, supplyHeight);
                            // The main pipe passes through the port's X and Y at supply height. It
                            // runs from 400 behind the start to 400 + B ahead of it: with a start
                            // at x=0, direction (1,0,0) and B of 1000, it spans x -400 to 1400.
                            Point3D? supplySegmentEnd = supplySegmentStart - (400 * radiatorDirection);
                            Point3D supplyPipeEndPoint3D = supplySegmentStart + (400 + radiatorHeight) * radiatorDirection;
                            // The supply pipes take their system id from the connection set, while
                            // the return pipes read theirs from the return pipe handle.
                            string hvacSystemId = magiCom.GetPartAttribute<string>(connSetHandle, "/part/system/id");
                            int partGroupId = 20;
                            Vector3D normal = upwardsNormal;
                            string supplyPipeSerieId = viewModel.SelectedPipeSeries.ID;
                            double supplyPipeSize = useConnSetPipeSize ? supplyDiameter : double.Parse(viewModel.SelectedPipeSeriesSize.Name);
                            // The handle of this main pipe is passed as the third argument when
                            // the connecting pipe is created below.
                            string supplyPipeHandle = magiCom.CreatePipe(null, supplySegmentEnd, null, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);
                            //supply connection set pipe
                            string connSetParentHandle = connSetHandle;
                            // When the port points down, a single pipe is attached to the
                            // connection set and runs from the port straight to the same X and Y
                            // at supply height.
                            if (connSetOpposite)
                            {
                                supplySegmentEnd = supplyOrigin;
                                normal = supplyConnSetNormal;
                                supplyPipeEndPoint3D = supplySegmentStart;
                            }
                            else
                            {
                                // Otherwise a 280-long continuation pipe follows the port
                                // direction and is attached to the connection set. Its open end
                                // then becomes the parent, and the last pipe gets no start point
                                // and ends at that X and Y at supply height.
                                supplySegmentEnd = supplyOrigin;
                                normal = supplyConnSetNormal;
                                supplyPipeEndPoint3D = supplySegmentEnd.Value + 280 * supplyConnSetDir;
                                //create a pipe end that overlaps radiator supply pipe and is connected to connection set
                                string pipeContinuationHandle = magiCom.CreatePipe(connSetParentHandle, supplySegmentEnd, null, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);
                                connSetParentHandle = magiCom.GetPipeDuctOpenEndHandle(pipeContinuationHandle);
                                supplySegmentEnd = null;
                                normal = supplyConnSetDir;
                                supplyPipeEndPoint3D = new Point3D(supplyPipeEndPoint3D.X, supplyPipeEndPoint3D.Y, supplySegmentStart.Z);
                            }
                            // Both branches finish with this connecting pipe, which is created
                            // with the main supply pipe's handle.
                            magiCom.CreatePipe(connSetParentHandle, supplySegmentEnd, supplyPipeHandle, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);

                            //create return pipes
                            if (magiCom.GetConnectionSetReturnPortData(connSetHandle, out Point3D returnOrigin, out Vector3D returnConnSetDir, out Vector3D returnConnSetNormal, out double returnDiameter, out string returnPipeHandle))
                            {
                                // Return diameters are mapped the same way, so the size notice may
                                // appear here if the supply mapping did not trigger it.
                                if (useConnSetPipeSize) { returnDiameter = SizeExists(returnDiameter, viewModel); }
                                double returnHeight = double.Parse(viewModel.PipesCenterHeightLevel) - double.Parse(viewModel.PipesDistance) / 2;
                                Point3D returnSegmentStart = new Point3D(returnOrigin.X, returnOrigin.Y, returnHeight);
                                // The supply-named variables are reused for the return side, which
                                // uses the same 400 and 400 + B layout at return height.
                                supplySegmentEnd = returnSegmentStart - (400 * radiatorDirection);
                                supplyPipeEndPoint3D = returnSegmentStart + (400 + radiatorHeight) * radiatorDirection;
                                hvacSystemId = magiCom.GetPartAttribute<string>(returnPipeHandle, "/part/system/id");
                                // Supply pipes use part group 20 and return pipes use 21.
                                partGroupId = 21;
                                normal = upwardsNormal;
                                supplyPipeSerieId = viewModel.SelectedPipeSeries.ID;
                                supplyPipeSize = useConnSetPipeSize ? returnDiameter : double.Parse(viewModel.SelectedPipeSeriesSize.Name);
                                string newReturnPipeHandle = magiCom.CreatePipe(null, supplySegmentEnd, null, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);
                                // The return connection is parented to the pipe handle given by
                                // the return port data, not to the connection set.
                                connSetParentHandle = returnPipeHandle;
                                if (connSetOpposite)
                                {
                                    supplySegmentEnd = returnOrigin;
                                    normal = returnConnSetNormal;
                                    supplyPipeEndPoint3D = returnSegmentStart;
                                }
                                else
                                {
                                    supplySegmentEnd = returnOrigin;
                                    normal = returnConnSetNormal;
                                    // The return continuation pipe is 220 long, against 280 on the
                                    // supply side.
                                    supplyPipeEndPoint3D = supplySegmentEnd.Value + 220 * returnConnSetDir;
                                    //create a pipe end that overlaps radiator return pipe and is connected to connection set
                                    string pipeContinuationHandle = magiCom.CreatePipe(connSetParentHandle, supplySegmentEnd, null, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);
                                    connSetParentHandle = magiCom.GetPipeDuctOpenEndHandle(pipeContinuationHandle);
                                    supplySegmentEnd = null;
                                    normal = returnConnSetDir;
                                    supplyPipeEndPoint3D = new Point3D(supplyPipeEndPoint3D.X, supplyPipeEndPoint3D.Y, returnSegmentStart.Z);
                                }
                                magiCom.CreatePipe(connSetParentHandle, supplySegmentEnd, newReturnPipeHandle, supplyPipeEndPoint3D, hvacSystemId, partGroupId, normal, supplyPipeSerieId, supplyPipeSize);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Any exception ends the operation with false and no message, including parse
                // failures and the First call inside SizeExists.
                return false;
            }
        }

        /// <summary>
        /// No work remains after the pipes are created, so this always succeeds.
        /// </summary>
        public override bool StartPostOperation(params object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// Being static, the flag is shared by all instances. Each pre-operation sets it to true,
        /// and the first size notice sets it to false.
        /// </summary>
        public static bool ShowPipeSizeMessage;
        double SizeExists(double connSize, PipeSelectionViewModel viewModel)
        {
            // Invariant formatting yields names such as "15" or "15.5", and these must match a
            // size name exactly, so a size named "15.0" would not match 15.
            string connSetSize = connSize.ToString(CultureInfo.InvariantCulture);
            // For example, connSize 15 with sizes "Connection set size", "12", "18" and "22" finds
            // no "15". The pseudo-size and "12" fail the test, so 18 is returned. A size with a
            // decimal name never qualifies as a fallback because int.TryParse rejects it.
            if (!viewModel.SelectedPipeSeries.Sizes.Any(size => size.Name.Equals(connSetSize)))
            {
                // The sizes are searched in list order, and the first whole-number name larger
                // than the wanted size is taken, so the list is assumed to be sorted ascending.
                // First throws when no larger size exists, and that exception aborts the whole
                // run.
                MagiProjPipeSerieSize firstSizeBiggerThanConnectionSize = viewModel.SelectedPipeSeries.Sizes.First(size => int.TryParse(size.Name, out int result) && result > connSize);
                connSize = double.Parse(firstSizeBiggerThanConnectionSize.Name);
                // Only the first substitution in a run shows the notice, and later substitutions
                // pass silently.
                if (ShowPipeSizeMessage)
                {
                    ShowPipeSizeMessage = false;
                    MessageBox.Show($"Connection set specific pipe size {connSetSize} is not available in pipe series {viewModel.SelectedPipeSeries.Name}.{Environment.NewLine}{Environment.NewLine}Using the next size available: {firstSizeBiggerThanConnectionSize.Title}.", AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            return connSize;
        }
    }
}

/*
 * Lets the user pick ductwork in the drawing and turns it into the airflow and pressure-drop
 * figures for an air handling unit. Each selection change passes the picked handles to
 * GetDataFromACADObjects. That method keeps only elbow, untyped-fitting and duct parts and records
 * the sizing flow and pressure of each system in an AirSides collection. Prompting repeats until
 * the user accepts with both a ventilation and an exhaust system found, or cancels. The collected
 * figures are then returned as positive whole numbers, or all zeros after a cancel.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using static BelviLix.Plugins.MagiDefines;
using BelviLix.Plugins.Models;
using DalneNex.Connect.Common.Models;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

namespace DalneNex.Connect.AutoCAD
{
    public class InputData
    {
        public DuctValues GetAirFlowsAndPressuresFromDucts(string statusBarTip)
        {
            AirSides airSides = new AirSides();

            // Loops until the user cancels or accepts a complete selection. An accept that is
            // missing the ventilation or exhaust system simply prompts again.
            while (true)
            {
                // Passed by ref: SelectObjects reports through it whether the user changed,
                // accepted or cancelled the selection.
                SelectObjectsRetVal retVal = SelectObjectsRetVal.IF_SELECTION_CHANGE;
                AcadHandlesList selectedHandles = ACADUtils.SelectObjects(statusBarTip, ref retVal, true);
                if (retVal == SelectObjectsRetVal.IF_SELECTION_CANCEL)
                {
                    // Setting airSides to null marks the cancel, so the code after the loop
                    // returns all-zero values.
                    airSides = null;
                    break;
                }

                if (retVal == SelectObjectsRetVal.IF_SELECTION_ACCEPT && airSides.SupplyAirSide.SystemFound(EWA_SystemType.EWA_VENTILATIONAIR)
                    && airSides.ExtractAirSide.SystemFound(EWA_SystemType.EWA_EXHAUSTAIR))
                {
                    break;
                }

                if (retVal == SelectObjectsRetVal.IF_SELECTION_CHANGE
                    && selectedHandles.Count >= 0)
                {
                    // Systems found in earlier passes stay in airSides, so the user can add ducts
                    // over several selections before accepting.
                    GetDataFromACADObjects(selectedHandles, ref airSides);
                }
            }

            if (airSides == null)
            {
                return new DuctValues
                {
                    OutdoorPressureDrop = 0,
                    SupplyAirflow = 0,
                    SupplyPressureDrop = 0,
                    ExtractAirflow = 0,
                    ExtractPressureDrop = 0,
                    ExhaustPressureDrop = 0
                };
            }

            // Math.Abs makes every figure positive, so a reported value of -120 is returned as
            // 120.
            return new DuctValues
            {
                OutdoorPressureDrop = System.Math.Abs(Convert.ToInt32(airSides.SupplyAirSide.GetOutdoorSystemPressureDrop())),
                SupplyAirflow = System.Math.Abs(Convert.ToInt32(airSides.SupplyAirSide.GetSupplySystemAirFlow())),
                SupplyPressureDrop = System.Math.Abs(Convert.ToInt32(airSides.SupplyAirSide.GetSupplySystemPressureDrop())),
                ExtractAirflow = System.Math.Abs(Convert.ToInt32(airSides.ExtractAirSide.GetExtractSystemAirFlow())),
                ExtractPressureDrop = System.Math.Abs(Convert.ToInt32(airSides.ExtractAirSide.GetExtractSystemPressureDrop())),
                ExhaustPressureDrop = System.Math.Abs(Convert.ToInt32(airSides.ExtractAirSide.GetExhaustSystemPressureDrop()))
            };
        }

        private void GetDataFromACADObjects(AcadHandlesList selectedHandles, ref AirSides airSides)
        {
            var magiCOM = MagiComUtils.GetMagiComUtilsInstance();

            try
            {
                // Any failure inside this loop, including a failed attribute read or AddSystem,
                // ends up in the catch below.
                for (var i = 0; i < selectedHandles.Count; i++)
                {
                    var partHandle = selectedHandles[i];
                    var partClass = magiCOM.GetPartAttribute<string>(partHandle, "/Part/Class/Name");
                    // A part without a system ID gets an empty string, which is then checked
                    // against the systems already collected.
                    var partSystem = magiCOM.GetPartAttribute<string>(partHandle, "/Part/System/ID", string.Empty);

                    // A part whose system is already in airSides is skipped, so the data for each
                    // system comes from the first qualifying part that belongs to it.
                    if (!string.IsNullOrEmpty(partClass) && !airSides.ContainsSystem(partSystem))
                    {
                        // Connectors count only as untyped fittings or elbows and segments only as
                        // ducts. Any other class falls to default and is skipped.
                        switch (partClass)
                        {
                            case "MAGIPathwayConnector":
                                if (!magiCOM.IsPartOfType(partHandle, "EWAPART_UNTYPEDFITTING") &&
                                    !magiCOM.IsPartOfType(partHandle, "EWAPART_ELBOW"))
                                {
                                    continue;
                                }
                                break;

                            case "MAGIPathwaySegment":
                                if (!magiCOM.IsPartOfType(partHandle, "EWAPART_DUCT"))
                                {
                                    continue;
                                }
                                break;

                            default:
                                continue;
                        }

                        var sizingFlow = magiCOM.GetPartAttribute<double>(partHandle, "/Part/qv_SizingFlow/ls", 0.0);
                        var sizingPressure = magiCOM.GetPartAttribute<double>(partHandle, "/Part/p_SizingFlow/Pa", 0.0);
                        // If the system type attribute is missing, the value -1 is used, which
                        // matches neither the ventilation nor the exhaust check.
                        var ewaSystemType = magiCOM.GetPartAttribute<EWA_SystemType>(partHandle, "/Part/System/Type/ID", (EWA_SystemType)(-1));

                        airSides.AddSystem(partSystem, ewaSystemType, sizingFlow, sizingPressure);
                    }
                }
            }
            catch (System.Exception)
            {
                // The original exception is discarded and replaced by one fixed message about zero
                // or uncalculated airflow, whatever the actual cause.
                throw new BelviLix.Plugins.ApplicationException(
                    "Airflow of the selected duct connection is zero or not calculated. Please calculate first the duct flow summation.");
            }
        }
    }
}

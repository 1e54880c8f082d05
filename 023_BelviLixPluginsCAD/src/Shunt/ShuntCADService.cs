/*
 * Places and maintains shunt units in a CAD drawing linked to a BelviLix project. A shunt is first
 * written as records into a temporary QPD database and registered as a device in the project. It
 * is then created as a drawing part whose kind depends on the control valve type, and its
 * serialized XML is stored on the part as xrecord data. Circuit data comes either from project
 * system lists or from pipes the user picks in the drawing, whose pressures, flows and
 * temperatures are read through MagiComUtils attribute paths. Updates either rewrite attributes on
 * the existing part or erase it and create a new one with the same placement.
 */
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Excep = System.Exception;

namespace BelviLix.Plugins.CAD.Shunt
{
    /// <summary>
    /// Derives from ShuntService and overrides its insert, read and update members with
    /// drawing-based implementations that read and write part attributes through magiComUtils.
    /// </summary>
    public class ShuntCADService : ShuntService
    {
        /// <summary>
        /// Obtained once from GetMagiComUtilsInstance in the constructor and used for every
        /// attribute read and write, part creation and erasure in this class.
        /// </summary>
        private readonly MagiComUtils magiComUtils;
        /// <summary>
        /// Replaced with a new QPDManager on each CreateTempDatabase call. DeleteTempDatabase uses
        /// whichever manager was created last, so CreateTempDatabase must have run first.
        /// </summary>
        private QPDManager qpdManager;

        public ShuntCADService()
        {
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// Registers the shunt in the project, creates its drawing part, stores its XML on the part
        /// and starts an interactive move. It returns false after showing a message if any step
        /// throws.
        /// </summary>
        public override bool InsertShunt(BelviLix.Plugins.Models.Shunt.Shunt shunt)
        {
            try
            {
                // Project registration happens before any drawing work. A failure here throws, so
                // no part is created.
                AddShuntToBelviLixProject(shunt);

                // The part is placed at the current UCS origin, with the UCS x axis as its
                // direction and the z axis as its normal, each passed through TransformByUCS.
                Point3D ucsOrigin = ACADUtils.TransformByUCS(new Point3D(0, 0, 0));
                Vector3D x = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                Vector3D z = ACADUtils.TransformByUCS(new Vector3D(0, 0, 1));

                string handle = CreateShunt(shunt, ucsOrigin, x, z);
                // A handle that is not a real drawing handle means creation failed. The
                // message-less exception reaches the catch, which shows the default exception
                // text.
                if (!AcadHandlesList.IsRealAcadHandle(handle))
                    throw new Excep();

                // The XML is attached only after the part exists, because it is keyed by the new
                // handle.
                SetShuntXmlDataToXRec(handle, shunt);
                // If the jig ends without an Event result, the part and its package parts are
                // erased. The return value below does not depend on that outcome.
                MakeShuntObjectMovable(handle);

                return true;
            }
            catch (Excep eX)
            {
                // Any failure above, including one thrown by AddShuntToBelviLixProject, is shown
                // to the user and ends in a false result.
                MessageBox.Show("Insert shunt unit to BelviLix project failed." + Environment.NewLine + eX.Message,
                    BelviLix.Plugins.Models.CustomerData.CustomerSpecificData.ApplicationNameAndVersion,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return false;
        }

        #region Circuit data

        /// <summary>
        /// Looks up the system in systems1 whose ID equals systemIds[0] and copies its ID and both
        /// temperatures. An empty systemIds list, or an ID with no match (Find returns null),
        /// raises an exception that the catch turns into null.
        /// </summary>
        public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds)
        {
            try
            {
                BelviLixProjectSystem primaryCircuit = systems1.Find(system => system.ID == systemIds[0]);
                // Invariant culture keeps a dot as the decimal separator. A fractional temperature
                // such as 55.5 therefore becomes "55.5" whatever the machine locale.
                CultureInfo cultureInfo = CultureInfo.InvariantCulture;
                return new Models.Shunt.PrimaryCircuit()
                {
                    SystemId1 = primaryCircuit.ID,
                    TempSupply = primaryCircuit.Temp1.ToString(cultureInfo),
                    TempReturn = primaryCircuit.Temp2.ToString(cultureInfo),
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for the supply pipe and then the return pipe of the secondary circuit and builds a
        /// SecondaryCircuit from them. A cancel returns null. Any other non-normal selection result
        /// shows an error and repeats the same prompt. An invalid pick or a failed attribute read
        /// shows an error and returns null without retrying.
        /// </summary>
        public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            string errorMessage = string.Empty;
            SecondaryCircuit secCircuit = new();
            // The prompt text also acts as the selector: later code checks it for SUPPLY or RETURN
            // to decide which pipe type is expected, so editing these strings changes behaviour.
            List<PipeSelectionData> pipeSelections = new()
            {
                new("Select the SUPPLY pipe in the secondary circuit to be connected to the shunt unit"),
                new("Select the RETURN pipe in the secondary circuit to be connected to the shunt unit")
            };

            foreach (PipeSelectionData pipeSelection in pipeSelections)
            {
                while (true)
                {
                    SelectObjectsRetVal returnValue = 0;
                    AcadHandlesList handleList = PipeSelection(ref returnValue, pipeSelection.Prompt);

                    if (returnValue == SelectObjectsRetVal.RTNORM)
                    {
                        // Each picked object is processed in turn. For the supply prompt the last
                        // valid pipe's values are kept, while for the return prompt the first
                        // valid pipe returns immediately.
                        foreach (string handle in handleList.GetHandlesList())
                        {
                            try
                            {
                                string type = magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");
                                pipeSelection.SystemId = magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                                // An empty index means the pipe's system id is not in systems1.
                                // The type checks below then fall through to an error.
                                string systemIndex = FindSystemIndex(ref systems1, pipeSelection.SystemId);

                                if (pipeSelection.Prompt.Contains("SUPPLY"))
                                {
                                    // Open ends are accepted for either prompt, in addition to the
                                    // matching pipe type.
                                    if (type == "Pipe/supply" || type.Contains("Open end"))
                                    {
                                        if (!string.IsNullOrEmpty(systemIndex))
                                        {
                                            pipeSelection.Pressure = magiComUtils.GetPartAttribute<double>(handle, "/part/ptot_sizingflow/pa");
                                            // The index is placed into the project path; for
                                            // example, index 2 gives
                                            // /project/heating/system[2]/temp/supply.
                                            pipeSelection.Temperature = magiComUtils.GetPartAttribute<double>(handle, "/project/heating/system[" + systemIndex + "]/temp/supply");
                                            pipeSelection.Flow = magiComUtils.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
                                            CheckSecCircuitBalancing(pipeSelection.Pressure, pipeSelection.Flow);

                                            // Moves to the next picked handle. Once all are read,
                                            // the break below leaves the while loop and the RETURN
                                            // prompt starts.
                                            continue;
                                        }
                                    }
                                    throw new Excep("Selected object is not a supply pipe.");
                                }
                                else if (pipeSelection.Prompt.Contains("RETURN"))
                                {
                                    if (type == "Pipe/return" || type.Contains("Open end"))
                                    {
                                        if (!string.IsNullOrEmpty(systemIndex))
                                        {
                                            // Both pipes must belong to the same system.
                                            // pipeSelections[0] holds the supply pick because the
                                            // outer loop handled it first.
                                            if (pipeSelections[0].SystemId == pipeSelections[1].SystemId)
                                            {
                                                pipeSelection.Pressure = magiComUtils.GetPartAttribute<double>(handle, "/part/ptot_sizingflow/pa");
                                                pipeSelection.Temperature = magiComUtils.GetPartAttribute<double>(handle, "/project/heating/system[" + systemIndex + "]/temp/return");

                                                // Flow is taken from the return pipe, while each
                                                // temperature comes from the project system entry
                                                // read for its own pipe.
                                                secCircuit.Flow_ls = magiComUtils.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
                                                secCircuit.SystemId1 = pipeSelections[0].SystemId.ToString(CultureInfo.InvariantCulture);
                                                secCircuit.TempSupply = pipeSelections[0].Temperature.ToString(CultureInfo.InvariantCulture);
                                                secCircuit.TempReturn = pipeSelections[1].Temperature.ToString(CultureInfo.InvariantCulture);
                                                // The pressure drop is the absolute difference of
                                                // the two total pressures. For example, supply 12000
                                                // Pa and return 9500 Pa give 2500 Pa, in either
                                                // order.
                                                secCircuit.PressureDrop_pa = Math.Abs(pipeSelections[0].Pressure - pipeSelections[1].Pressure);
                                                CheckSecCircuitBalancing(secCircuit.PressureDrop_pa, secCircuit.Flow_ls);

                                                return secCircuit;
                                            }
                                            else throw new Excep("Selected pipes are not in the same system.");
                                        }
                                    }
                                    throw new Excep("Selected object is not a return pipe.");
                                }
                                else throw new Excep("Selected object is not a supply or return pipe.");
                            }
                            catch (Excep eX)
                            {
                                // An exception with an empty message is reported as a missing
                                // system definition; any other exception shows its own message.
                                errorMessage = eX.Message == string.Empty ? "Object system definition is missing." : eX.Message;
                                MessageBox.Show(errorMessage, "Secondary circuit pipe selection", MessageBoxButton.OK, MessageBoxImage.Error);

                                return null;
                            }
                        }
                        // Reached when every picked handle was a valid supply pipe, or when a
                        // normal selection returned no handles.
                        break;
                    }
                    else if (returnValue == SelectObjectsRetVal.RTCAN)
                        return null;
                    else
                    {
                        // Results other than normal or cancel keep the while loop running, so the
                        // same prompt is shown again after the message.
                        if (pipeSelection.Prompt.Contains("SUPPLY"))
                            errorMessage = "Selected object is not a supply pipe.";
                        else if (pipeSelection.Prompt.Contains("RETURN"))
                            errorMessage = "Selected object is not a return pipe.";

                        MessageBox.Show(errorMessage, "Secondary circuit pipe selection", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            // Reached only when the RETURN selection ends normally with no handles, in which case
            // secCircuit still holds its default values.
            return secCircuit;
        }

        /// <summary>
        /// Asks for the outermost supply and return pipes of the primary circuit and returns the
        /// absolute difference of their total pressures. It returns null on cancel or when the
        /// pipes lie in different systems. An invalid pick repeats the same prompt, while other
        /// selection results neither repeat it nor stop, so that pipe keeps its default values.
        /// </summary>
        public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems)
        {
            List<PipeSelectionData> pipeSelections = new()
            {
                new("Select the outermost part of SUPPLY pipe in the primary circuit"),
                new("Select the outermost part of RETURN pipe in the primary circuit")
            };

            for (int i = 0; i < pipeSelections.Count; i++)
            {
                PipeSelectionData pipeSelection = pipeSelections[i];
                SelectObjectsRetVal returnValue = 0;
                AcadHandlesList handleList = PipeSelection(ref returnValue, pipeSelection.Prompt);

                if (returnValue == SelectObjectsRetVal.RTNORM)
                {
                    foreach (string handle in handleList.GetHandlesList())
                    {
                        try
                        {
                            string type = magiComUtils.GetPartAttribute<string>(handle, "/part/type/name");
                            pipeSelection.SystemId = magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");
                            string systemIndex = FindSystemIndex(ref systems, pipeSelection.SystemId);

                            // Accepts a supply pipe for the SUPPLY prompt, a return pipe for the
                            // RETURN prompt, or an open end for either. In every case the pipe's
                            // system must be found in systems.
                            if (((pipeSelection.Prompt.Contains("SUPPLY") && type == "Pipe/supply") || (pipeSelection.Prompt.Contains("RETURN")
                                && type == "Pipe/return") || type.Contains("Open end")) && !string.IsNullOrEmpty(systemIndex))
                            {
                                pipeSelection.Pressure = magiComUtils.GetPartAttribute<double>(handle, "/part/ptot_sizingflow/pa");

                                // When several handles are picked, each later valid handle
                                // overwrites the stored pressure and system id.
                                continue;
                            }
                            else throw new Excep();
                        }
                        catch (Excep)
                        {
                            MessageBox.Show("Selected object is not a supply or return pipe\r\nor object has no defined system.", "Primary circuit pipe selection", MessageBoxButton.OK, MessageBoxImage.Error);
                            // Decrementing i and leaving the handle loop makes the for loop's
                            // increment land on the same index, so the same prompt is shown again.
                            i--;

                            break;
                        }
                    }
                }
                else if (returnValue == SelectObjectsRetVal.RTCAN)
                    return null;
            }

            // If neither selection was made and neither was cancelled, both SystemIds keep their defaults and compare equal,
            // so the method returns 0 rather than null.
            if (pipeSelections[0].SystemId != pipeSelections[1].SystemId)
            {
                MessageBox.Show("Selected pipes are not in the same system.", "Primary circuit pipe selection", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            else return Math.Abs(pipeSelections[0].Pressure - pipeSelections[1].Pressure);
        }

        #endregion

        #region Shunt updates

        /// <summary>
        /// Refreshes the shunt's circuit values in place from the drawing. Flows, driving pressure
        /// and secondary pressure drop come from the shunt part's attributes, and supply and return
        /// temperatures come as strings from the project system entries. Both system ids are looked
        /// up in systems1.
        /// </summary>
        public override void UpdateShuntData(ref BelviLix.Plugins.Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2)
        {
            string systemIndex = FindSystemIndex(ref systems1, shunt.PrimCircuit.SystemId1);

            shunt.PrimCircuit.DrivingPressure_Pa = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/drivingpressure/pa");
            shunt.PrimCircuit.Flow_ls = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/primary/qv/ls");
            // These project-level paths are read with a null handle rather than the shunt's
            // handle.
            shunt.PrimCircuit.TempSupply = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/supply");
            shunt.PrimCircuit.TempReturn = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/return");

            // systemIndex is reused for the secondary system and must be recomputed before the
            // secondary temperatures are read.
            systemIndex = FindSystemIndex(ref systems1, shunt.SecCircuit.SystemId1);
            shunt.SecCircuit.Flow_ls = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/qv/ls");
            shunt.SecCircuit.PressureDrop_pa = magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/dp/pa");
            shunt.SecCircuit.TempSupply = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/supply");
            shunt.SecCircuit.TempReturn = magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/return");
        }

        public override void UpdateShuntPressureReq(ref BelviLix.Plugins.Models.Shunt.Shunt shunt, double? primaryPressure)
        {
            // A null primary pressure, as ReadPrimCircuitPipeData returns on cancel or a system
            // mismatch, is stored as 0.
            shunt.PrimCircuit.PressureReq_Pa = primaryPressure.GetValueOrDefault(0);
        }

        /// <summary>
        /// Writes the edited values onto the existing drawing part without recreating it, then
        /// replaces the stored XML. The valve branch is chosen by the existing shunt's valve type,
        /// while every value comes from updatedShunt. Any exception is swallowed and reported only
        /// as false.
        /// </summary>
        public override bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            try
            {
                magiComUtils.SetPartAttribute<string>(belviLixShunt.Handle, "/part/usercode", updatedShunt.UserCode);
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/drivingpressure/min/pa", updatedShunt.PrimCircuit.DrivingPressure_Pa);
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/qv_sizing/ls", updatedShunt.PrimCircuit.Flow_ls);
                // The delta-T mode is always set to Valve, and delta T is written as an
                // invariant-culture string.
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/deltaTmode/id", BelviLix.Plugins.Models.Shunt.DeltaTMode.Valve.ToString());
                magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/deltat/c", updatedShunt.DeltaT().ToString(CultureInfo.InvariantCulture));

                switch (belviLixShunt.CValve.Type)
                {
                    case (int)BelviLix.Plugins.Models.Shunt.Valve.ValveType.Adjustable:
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmin", updatedShunt.CValve.KVSMax);
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmax", updatedShunt.CValve.KVSMin);
                        break;

                    case (int)BelviLix.Plugins.Models.Shunt.Valve.ValveType.Adjust_and_Control:
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmin/pa", updatedShunt.CValve.DPMinPa);
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmax/pa", updatedShunt.CValve.DPMaxPa);
                        break;

                    default:
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/controlvalve/kv", updatedShunt.CValve.KVS);
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmin", updatedShunt.BValve.KvForMinDp);
                        magiComUtils.SetPartAttribute(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmax", updatedShunt.BValve.KvForMaxDp);
                        break;
                }

                // The XML is rewritten last, after the attributes above. If any of those writes
                // throws, the previous XML stays on the part.
                SetShuntXmlDataToXRec(belviLixShunt.Handle, updatedShunt);

                return true;
            }
            catch (Excep) { }

            return false;
        }

        /// <summary>
        /// Recreates the drawing part for a changed shunt at the old part's position, direction and
        /// normal, keeping the old geometry model id and circuit system ids. It shows a message and
        /// returns false on any failure.
        /// </summary>
        public override bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            try
            {
                updatedShunt.GeometryModelID = belviLixShunt.GeometryModelID;
                // The updated shunt is registered in the project before the old handle is checked,
                // so registration happens even if the method then fails.
                AddShuntToBelviLixProject(updatedShunt);

                if (AcadHandlesList.IsRealAcadHandle(belviLixShunt.Handle))
                {
                    // Placement is read in WCS from the old part before that part is erased.
                    Point3D position = magiComUtils.GetPartAttribute<Point3D>(belviLixShunt.Handle, "/part/position/wcs");
                    Vector3D direction = magiComUtils.GetPartAttribute<Vector3D>(belviLixShunt.Handle, "/part/direction/wcs");
                    Vector3D normal = magiComUtils.GetPartAttribute<Vector3D>(belviLixShunt.Handle, "/part/normal/wcs");

                    // If the new part cannot be created after this point, the old part is already
                    // gone and the method returns false.
                    magiComUtils.ErasePart(belviLixShunt.Handle);
                    string handle = CreateShunt(updatedShunt, position, direction, normal);
                    if (AcadHandlesList.IsRealAcadHandle(handle))
                    {
                        updatedShunt.Handle = handle;
                        // System ids are copied after CreateShunt. The new part is therefore
                        // created with updatedShunt's own ids, while the XML stored below carries
                        // the old shunt's ids.
                        updatedShunt.PrimCircuit.SystemId1 = belviLixShunt.PrimCircuit.SystemId1;
                        updatedShunt.SecCircuit.SystemId1 = belviLixShunt.SecCircuit.SystemId1;

                        SetShuntXmlDataToXRec(handle, updatedShunt);

                        return true;
                    }
                    else throw new Excep();
                }
                else throw new Excep();
            }
            catch (Excep)
            {
                string caption = BelviLix.Plugins.Models.CustomerData.CustomerSpecificData.ApplicationNameAndVersion;
                MessageBox.Show("Cannot update shunt unit model.", caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Make shunt object's move grips visible and allow selected object to be moved with mouse (=object's move point moves to mouse cursor position). 
        /// </summary>
        /// <param name="acadHandle">ACAD handle of shunt object.</param>
        private void MakeShuntObjectMovable(string acadHandle)
        {
            // The package's member parts and the shunt part itself are moved together. They are
            // erased together if the jig does not end with an Event result.
            AcadHandlesList parts = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(acadHandle);
            parts.Add(acadHandle);

            if (BelviLix.Plugins.CAD.Utils.JigglerUtils.Jigg(parts, magiComUtils.GetPartAttribute<Point3D>(acadHandle, "/part/position/wcs"), 1000) != JigglerUtils.JigglingResult.Event)
                magiComUtils.ErasePart(parts);
        }

        #region Utils

        /// <summary>
        /// Passes the prompt to ACADUtils.SelectObjects and reports the selection result back
        /// through returnValue.
        /// </summary>
        private AcadHandlesList PipeSelection(ref SelectObjectsRetVal returnValue, string prompt)
        {
            return ACADUtils.SelectObjects(prompt, ref returnValue, true);
        }

        private string FindSystemIndex(ref List<BelviLixProjectSystem> heatSystems, string systemId)
        {
            // FindIndex returns -1 when no system matches, so the result is an empty string in
            // that case. The index text is placed inside attribute paths such as
            // system[n].
            int index = heatSystems.FindIndex(projectSystem => projectSystem.ID == systemId);
            return index < 0 ? string.Empty : index.ToString();
        }

        /// <summary>
        /// Serializes the shunt to XML and writes it, with the other entries of
        /// CustomerSpecificData.XRecordData, as xrecord entries on the part under the application
        /// name.
        /// </summary>
        private void SetShuntXmlDataToXRec(string handle, Models.Shunt.Shunt shunt)
        {
            string applicationName = CustomerSpecificData.XRecordApplicationName;
            Dictionary<string, string> xRecordDictionary = CustomerSpecificData.XRecordData;
            string shuntSerializedAsXml = XmlSerializeUtils.SerializeObject(shunt, null);

            // Serialization above runs before this guard. Nothing is written for an empty handle,
            // a null shunt, an empty application name or a missing dictionary.
            if (string.IsNullOrEmpty(handle) || shunt == null || string.IsNullOrEmpty(applicationName) || xRecordDictionary == null)
                return;

            // The XML is put into the dictionary obtained from XRecordData, overwriting any
            // earlier shuntAsXML entry there.
            xRecordDictionary["shuntAsXML"] = shuntSerializedAsXml;

            // Entries whose value is null are not written.
            foreach (var keyValue in xRecordDictionary.Where(keyValue => keyValue.Key != null && keyValue.Value != null))
                XDataUtils.SetXrecord(handle, applicationName, keyValue.Key, keyValue.Value);
        }

        #endregion

        #region QPD

        /// <summary>
        /// Opens a temporary QPD database for the shunt, writes its shunt records and closes it.
        /// The project later reads this file by QpdTempFileName.
        /// </summary>
        private void CreateTempDatabase(Models.Shunt.Shunt customerShunt)
        {
            qpdManager = new QPDManager("AutoCAD");
            qpdManager.OpenTempDb(ref customerShunt);
            qpdManager.CreateShuntRecords(customerShunt);
            qpdManager.CloseDB();
        }

        /// <summary>
        /// Uses the manager from the last CreateTempDatabase call to delete the file named by the
        /// shunt.
        /// </summary>
        private void DeleteTempDatabase(Models.Shunt.Shunt shunt) => qpdManager.DeleteDB(shunt.QpdTempFileName);

        /// <summary>
        /// The temporary database must be written and closed before AddDeviceToBelviLixProject
        /// reads it by file name. It is deleted only after a zero result.
        /// </summary>
        private void AddShuntToBelviLixProject(Models.Shunt.Shunt shunt)
        {
            CreateTempDatabase(shunt);

            if (magiComUtils.AddDeviceToBelviLixProject(shunt.QpdTempFileName, "hShuntStationType",
                shunt.UserCode, shunt.ProductId, shunt.ProductId) != 0)
            {
                // Throwing here skips DeleteTempDatabase, so the temporary file is not deleted on
                // this path.
                throw new Excep("Add shunt to BelviLix project failed.");
            }

            DeleteTempDatabase(shunt);
        }

        /// <summary>
        /// Creates the drawing part through the MagiComUtils factory that matches the control valve
        /// type and returns its handle, which callers test with IsRealAcadHandle. ProductId fills
        /// two arguments and the valve characteristic is always EQM. Numbers go in as
        /// invariant-culture strings; for example, a flow of 0.25 becomes "0.25".
        /// </summary>
        private string CreateShunt(Models.Shunt.Shunt shunt, Point3D position, Vector3D direction, Vector3D normal)
        {
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            string behavior = shunt.GetBehavior();

            switch (shunt.CValve.Type)
            {
                // Adjustable valves pass the control valve's maximum and minimum KVS.
                case (int)Models.Shunt.Valve.ValveType.Adjustable:
                    return magiComUtils.CreateAdjustableControlValveShunt(

                        shunt.UserCode,
                        shunt.ProductId,
                        shunt.ProductId,

                        shunt.PrimCircuit.SystemId1,
                        shunt.SecCircuit.SystemId1,

                        behavior,

                        shunt.PrimCircuit.Flow_ls.ToString(cultureInfo),
                        shunt.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfo),
                        shunt.CValve.KVSMax.ToString(cultureInfo),
                        shunt.CValve.KVSMin.ToString(cultureInfo),
                        ((int)Models.Shunt.Valve.ValveCharType.EQM).ToString(),

                        shunt.DeltaT().ToString(cultureInfo),

                        Models.Shunt.Shunt.QvTolPrs.ToString(cultureInfo),
                        Models.Shunt.Shunt.DpTolPrs.ToString(cultureInfo),

                        position, direction, normal);

                // Pressure-independent valves pass the minimum and maximum differential pressure
                // instead of Kv values.
                case (int)Models.Shunt.Valve.ValveType.Adjust_and_Control:
                    return magiComUtils.CreatePressureIndependentControlValveShunt(

                        shunt.UserCode,
                        shunt.ProductId,
                        shunt.ProductId,

                        shunt.PrimCircuit.SystemId1,
                        shunt.SecCircuit.SystemId1,

                        behavior,

                        shunt.PrimCircuit.Flow_ls.ToString(cultureInfo),
                        shunt.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfo),
                        shunt.CValve.DPMinPa.ToString(),
                        shunt.CValve.DPMaxPa.ToString(),
                        ((int)Models.Shunt.Valve.ValveCharType.EQM).ToString(cultureInfo),

                        shunt.DeltaT().ToString(cultureInfo),

                        Models.Shunt.Shunt.QvTolPrs.ToString(cultureInfo),
                        Models.Shunt.Shunt.DpTolPrs.ToString(cultureInfo),

                        position, direction, normal);

                // Any other valve type passes the balancing valve's Kv at minimum and maximum
                // pressure difference and the control valve's KVS.
                default:
                    return magiComUtils.CreateControlAndBalancingValveShunt(

                        shunt.UserCode,
                        shunt.ProductId,
                        shunt.ProductId,

                        shunt.PrimCircuit.SystemId1,
                        shunt.SecCircuit.SystemId1,

                        behavior,

                        shunt.PrimCircuit.Flow_ls.ToString(cultureInfo),
                        shunt.PrimCircuit.DrivingPressure_Pa.ToString(cultureInfo),

                        shunt.BValve.KvForMinDp.ToString(cultureInfo),
                        shunt.BValve.KvForMaxDp.ToString(cultureInfo),
                        shunt.CValve.KVS.ToString(cultureInfo),
                        ((int)Models.Shunt.Valve.ValveCharType.EQM).ToString(),

                        shunt.DeltaT().ToString(cultureInfo),

                        Models.Shunt.Shunt.QvTolPrs.ToString(cultureInfo),
                        Models.Shunt.Shunt.DpTolPrs.ToString(cultureInfo),

                        position, direction, normal);
            }
        }

        #endregion
    }
}

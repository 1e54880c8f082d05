/*
 * Places a roof inlet object below a roof cowl in the drawing and connects it into the ventilation
 * systems. Each public method opens the inlet's product database stream on the shared qpdManager
 * and fetches the variant record. It then derives connection data from the inlet's model, creates
 * the object, pairs its connections into stubs and draws a duct from each cowl connection to the
 * nearest stub. The private helpers compute the insertion point and axes, rotate and place each
 * model connection relative to the cowl, sort connections, pick the nearest stub, and find a duct
 * series or add a size to one. The inlet handle is added to the caller's list as soon as the
 * object exists; stub and duct handles are added only when every cowl connection received a duct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using MagiDefines = BelviLix.Plugins.MagiCOM.MagiDefines;

namespace BelviLix.Plugins.CAD.Ventilation
{
    public class RoofInletService
    {
        /// <summary>
        /// Shared by both public methods, which reopen it on the inlet's own stream before reading
        /// records, so its open database and fetched record change with every call.
        /// </summary>
        private QPDManager qpdManager;
        private MagiComUtils magiCom;
        private VentilationCADService ventilationService;

        public RoofInletService(QPDManager manager, VentilationCADService ventService)
        {
            qpdManager = manager;
            // Taken from the static accessor rather than passed in, unlike the other two
            // dependencies.
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
            ventilationService = ventService;
        }

        /// <summary>
        /// Returns true only when the inlet object, all its stubs and one duct per cowl connection
        /// were created. On a false return after the object exists, the inlet handle is already in
        /// handles but the stubs and ducts are not.
        /// </summary>
        public bool CreateRoofInlet(AirDevicePackage roofCowl, string cowlHandle, ref AcadHandlesList handles)
        {
            RoofInlet roofInlet = roofCowl.Inlet;
            if (roofInlet.QpdMemoryStream == null)
            {
                // Without a stream there is nothing to open, so the method stops before touching
                // qpdManager.
                return false;
            }
            qpdManager.OpenDb(roofInlet.QpdMemoryStream);

            string gripTextStr = roofInlet.Variant.GetProductCodeAll();

            // The lookup runs only when both IDs are empty. If one of them is set, both are used
            // as they are, even when the other is still empty.
            if (string.IsNullOrEmpty(roofInlet.ID) && string.IsNullOrEmpty(roofInlet.Variant.ID))
            {
                // The inlet ID is found from the inlet's full product code with the customer
                // exclusion value. The variant ID on the next line is found from the variant's
                // code, which is also the grip text, with the flag set to true.
                roofInlet.ID = qpdManager.FindRecordIDWithProductCode(roofInlet.GetProductCodeAll(), roofInlet.Class, false, CustomerSpecificData.QPDExcludeApplicationValue);
                roofInlet.Variant.ID = qpdManager.FindRecordIDWithProductCode(gripTextStr, roofInlet.Class, true);
            }

            // The model stream is taken for the inlet ID before the variant record is fetched on
            // the next line. The attribute reads further down all come after that fetch, on the
            // same qpdManager.
            MemoryStream renderingStream = qpdManager.GetQmodelStreamForRecord(5724225u, roofInlet.ID);
            ProductVariant roofInletVariant = roofInlet.GetVariant;
            if (!qpdManager.FetchEqualRec(5724225u, roofInletVariant.ID))
            {
                return false;
            }

            // A value already stored on the variant is kept. The record's attribute is read only
            // when it is empty, and the result is cached on the variant for later calls.
            if (string.IsNullOrEmpty(roofInletVariant.GeometryModelParams))
            {
                //Read model as json
                roofInletVariant.GeometryModelParams = qpdManager.GetStringAttribute(1507);
            }

            //Get inlet model connections
            List<BelviLixConnectionStub> inletModelConnections = ventilationService.GetPartConnections(
                ref renderingStream,
                roofInletVariant.GeometryModelParams,
                roofCowl.MainDeviceClass,
                roofCowl.MainDeviceClass,
                sizeMin: 100,
                sizeMax: 799);

            // Read here, right after the connections are extracted, while the variant record is
            // still the fetched one.
            DpCurve dpCurve = qpdManager.GetDpCurveAttribute();

            // The cowl's world position and connection list are the reference for placing the
            // inlet. The first connection below assumes the cowl reports at least one.
            Point3D cowlPosition = magiCom.GetPartAttribute<Point3D>(cowlHandle, "/part/position/wcs");
            List<PartConnectionData> cowlConnData = magiCom.GetPartConnectionsData(cowlHandle);

            //Inlet install info
            GetInletInstallationInfo(roofInlet, cowlPosition, cowlConnData.First().Position, 2, out Point3D inletInsertPos, out Vector3D inletDirection, out Vector3D inletNormalVector, cowlConnData.Count);

            string inletUUid = magiCom.CreateCustomObject(roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID,
                                                         inletInsertPos, inletDirection, inletNormalVector, "Roof inlet", gripTextStr);

            if (string.IsNullOrEmpty(inletUUid))
            {
                return false;
            }

            handles.Add(inletUUid);
            magiCom.SetGeometryForCustomObject_QModel(inletUUid, renderingStream, roofInletVariant.GeometryModelParams);

            // Read back from the created object rather than taken from inletDirection, so any UCS
            // transform applied on creation is reflected in the rotation angle used for each
            // connection.
            Vector3D insertDir = ACADUtils.TransformByUCS(magiCom.GetPartAttribute<Vector3D>(inletUUid, "/part/direction/wcs")); // insertion direction
            List<BelviLixConnectionStub> inletConnections = new List<BelviLixConnectionStub>();
            int index = 0;

            // Both lists are sorted by X then Y so that matching positions line up. For example,
            // cowl connections at X 0 and X 400 come out in that order, as do model connections at
            // X 0, 50, 400 and 450.
            List<PartConnectionData> sortedCowlCons = cowlConnData.OrderBy(c => c.Position.X).ThenBy(c => c.Position.Y).ToList();
            List<BelviLixConnectionStub> sortedInletModelCons = inletModelConnections.OrderBy(c => c.Position.X).ThenBy(c => c.Position.Y).ToList();

            //Inlet connection params
            if (qpdManager.GetConnectionInfoFromAirDeviceDimData(out int inletDistance, out double dim1, out double dim2))
            {
                foreach (BelviLixConnectionStub conn in sortedInletModelCons)
                {
                    // Each cowl connection serves two model connections: index 0 and 1 use cowl
                    // connection 0, and index 2 and 3 use cowl connection 1. If the dimension data
                    // is not found, no connections are added and the stub and duct steps produce
                    // nothing useful.
                    UpdateInletConnectionData(conn, sortedCowlCons[index / 2], insertDir, inletInsertPos, inletDist: 2, dim1, dim2, inletDistance);
                    inletConnections.Add(conn);
                    index++;
                }
            }

            // These defaults are used when the curve is missing or either reference value is not
            // positive. For example, a curve with FlowRef 0 leaves flow 5000.0 and dp 0.00001.
            double dp = 0.00001;//any value marginally above 0
            double flow = 5000.0;
            if (dpCurve != null && dpCurve.FlowRef > 0.0f && dpCurve.DpRef > 0.0f)
            {
                flow = dpCurve.FlowRef;
                dp = dpCurve.DpRef;
            }

            //Get attenuation from components dat
            List<double> frequencyBands = qpdManager.GetAttenuationAttribute();
            // Attenuation is used only when the record has frequency bands and the host supports
            // the calculation. The same flag later decides whether the stubs are linked to the
            // product.
            bool calculateSoundAttenuation = frequencyBands != null && magiCom.BelviLixSupportsSoundAttenuationCalc();
            if (calculateSoundAttenuation)
            {
                //Add Device attenuation values to projects components.dat and create link from Stub to product
                if (magiCom.AddDeviceToBelviLixProject(roofInlet.QpdMemoryStream, "dOtherComponentType", roofCowl.InletUserCode.Substring(0, Math.Min(10, roofCowl.InletUserCode.Length)), roofInlet.ID, roofInletVariant.ID) != 0)
                {
                    return false;
                }
            }

            //Connection Stub Props
            Dictionary<short, string> connectionsIdMap = new Dictionary<short, string>();
            List<string> inletStubUuids = new List<string>();
            // Consecutive connections are taken in pairs, one stub per pair, so the list is
            // expected to hold an even count. Each stub goes into the exhaust or the outdoor
            // system according to the first connection's system type.
            for (int i = 0; i < inletConnections.Count; i += 2)
            {
                BelviLixConnectionStub conn1 = inletConnections[i];
                BelviLixConnectionStub conn2 = inletConnections[i + 1];

                string uuid = magiCom.CreateConnectionStub("Component", inletUUid, new List<IBelviLixConnectionStub> { conn1, conn2 },
                     Convert.ToInt32(conn1.SysType == MagiDefines.EWA_SystemType.Exhaust ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID), (int)conn1.SysType,
                      string.Empty, 0.0, 0.0, flow, dp, 0.0, frequenciesIn1_8Oct: null, frequencyBands);
                inletStubUuids.Add(uuid);
                // The key is the first connection's Id, so a duct can find its stub only through
                // the first connection of a pair.
                connectionsIdMap.Add(conn1.Id, uuid);
            }

            if (calculateSoundAttenuation)
            {
                foreach (string stub in inletStubUuids)
                {
                    // Runs only after all stubs exist, because each link needs a stub handle.
                    magiCom.LinkStubToProduct(stub, roofInlet.ID, roofInletVariant.ID, "AXW");
                }
            }

            //Create inlet duct connections
            if (inletConnections.Count / 2 == inletStubUuids.Count)
            {
                MagiProjDuctSerie series = null;
                List<string> roofDuctHandles = new List<string>();
                foreach (PartConnectionData cowlConn in cowlConnData)
                {
                    // Round cowl connections (ShapeId 0) are matched by diameter, all others by
                    // width and height. A failed match shows a message and skips that connection,
                    // which later makes the count check fail.
                    if (GetSuitableDuctSeries(cowlConn.ShapeId, (cowlConn.ShapeId == 0) ? cowlConn.Diameter : cowlConn.Width, cowlConn.Height, ref series))
                    {
                        // The nearest inlet connection is looked up from all inlet connections,
                        // but only the first connection of each pair has an entry in
                        // connectionsIdMap.
                        BelviLixConnectionStub roofDuctConn = GetClosestRoofDuctConnection(cowlConn.Position, inletConnections);
                        if (roofDuctConn == null)
                        {
                            continue;
                        }
                        // The duct runs from the cowl connection to the stub of the nearest inlet
                        // connection. It takes its size from that inlet connection: diameter with
                        // height 0 when round, width and height otherwise.
                        string roofDuct = magiCom.CreateDuct(cowlHandle, cowlConn.Position, connectionsIdMap[roofDuctConn.Id], roofDuctConn.Position, roofCowl.IncludesExhaustDevice ? roofCowl.ExhaustSystemID : roofCowl.OutdoorSystemID,
                            -1, cowlConn.Direction, cowlConn.Normal, series.ID, roofDuctConn.ShapeID == 0, roofDuctConn.ShapeID == 0 ? roofDuctConn.Diameter : roofDuctConn.Width, roofDuctConn.ShapeID == 0 ? 0.0 : roofDuctConn.Height, 0.0);

                        if (!string.IsNullOrEmpty(roofDuct))
                        {
                            roofDuctHandles.Add(roofDuct);
                        }
                    }
                }

                // Stub and duct handles are published only when every cowl connection received a
                // duct; otherwise they are left out and the method returns false.
                if (cowlConnData.Count == roofDuctHandles.Count)
                {
                    foreach (var handle in inletStubUuids)
                    {
                        handles.Add(handle);
                    }
                    foreach (var handle in roofDuctHandles)
                    { 
                        handles.Add(handle);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Variant for a cowl that holds both an exhaust and an outdoor device. The optional extra
        /// handle supplies one more connection, taken at index 0 of that part, which is appended to
        /// the cowl's connections and used as the start of the outdoor duct. Any exception in the
        /// body, including the one thrown for non-numeric system IDs, results in false.
        /// </summary>
        public bool CreateRoofInletForCombinationCowl(AirDevicePackage roofCowl, string cowlHandle, ref AcadHandlesList handles, string extraConnectionHandle = "")
        {
            RoofInlet roofInlet = roofCowl.Inlet;
            string gripTextStr = roofInlet.Variant.GetProductCodeAll();

            // Unlike CreateRoofInlet, the stream is not null-checked and the IDs are not looked
            // up, so the inlet and variant IDs must already be set.
            qpdManager.OpenDb(roofInlet.QpdMemoryStream);
            try
            {
                ProductVariant roofInletVariant = roofInlet.GetVariant;
                MemoryStream renderingStream = qpdManager.GetQmodelStreamForRecord(5724225u, roofInlet.ID);

                //Find roof inlet record
                if (qpdManager.FetchEqualRec(5724225u, roofInletVariant.ID))
                {
                    if (string.IsNullOrEmpty(roofInletVariant.GeometryModelParams))
                    {
                        //Read model as json
                        roofInletVariant.GeometryModelParams = qpdManager.GetStringAttribute(1507);
                    }

                    // The second class is the exhaust device's class when the cowl has no outdoor
                    // device, and the outdoor device's class otherwise. The size range here is 0
                    // to 1000.
                    List<BelviLixConnectionStub> inletModelConnections = ventilationService.GetPartConnections(
                        ref renderingStream,
                        roofInletVariant.GeometryModelParams,
                        roofCowl.MainDeviceClass,
                        !roofCowl.IncludesOutdoorDevice ? roofCowl.ExhaustDevice.Class : roofCowl.OutdoorDevice.Class,
                        sizeMin: 0,
                        sizeMax: 1000);


                    //Inlet install info
                    Point3D cowlPosition = magiCom.GetPartAttribute<Point3D>(cowlHandle, "/part/position/wcs");
                    List<PartConnectionData> cowlConnData = magiCom.GetPartConnectionsData(cowlHandle);

                    if(!string.IsNullOrEmpty(extraConnectionHandle))
                    {
                        // The appended connection changes the count passed to
                        // GetInletInstallationInfo and is the last entry, so ExhaustDeviceIndex
                        // and OutdoorDeviceIndex can point at it.
                        cowlConnData.Add(magiCom.GetPartConnectionData(extraConnectionHandle, 0));
                    }

                    // Uses a 5 mm offset where the single-device method uses 2, and the same 5 is
                    // passed as the connection offset below.
                    GetInletInstallationInfo(roofInlet, cowlPosition, cowlConnData.First().Position, 5, out Point3D inletInsertPos, out Vector3D inletDirection, out Vector3D inletNormalVector, cowlConnData.Count);

                    //Create inlet object
                    string inletUUid = magiCom.CreateCustomObject(roofCowl.ExhaustSystemID, inletInsertPos, inletDirection, inletNormalVector, "Roof inlet", gripTextStr);

                    if (string.IsNullOrEmpty(inletUUid))
                    {
                        return false;
                    }

                    handles.Add(inletUUid);

                    //Set inlet geometry
                    magiCom.SetGeometryForCustomObject_QModel(inletUUid, renderingStream, roofInletVariant.GeometryModelParams);

                    Vector3D insertDir = ACADUtils.TransformByUCS(magiCom.GetPartAttribute<Vector3D>(inletUUid, "/part/direction/wcs")); // insertion direction
                    List<BelviLixConnectionStub> inletConnections = new List<BelviLixConnectionStub>();
                    int index = 0;

                    List<PartConnectionData> sortedCowlCons = cowlConnData.OrderBy(c => c.Position.X).ThenBy(c => c.Position.Y).ToList();

                    // The sort order depends on whether the model is ready to insert (see
                    // SortInletModelCons), while the cowl connections above are always sorted by X
                    // then Y.
                    List<BelviLixConnectionStub> sortedInletModelCons = SortInletModelCons(inletModelConnections, roofInlet.IsModelReadyToInsert()).ToList();

                    //Inlet connection params
                    if (qpdManager.GetConnectionInfoFromAirDeviceDimData(out int inletDistance, out double dim1, out double dim2))
                    {
                        foreach (BelviLixConnectionStub conn in sortedInletModelCons)
                        {
                            UpdateInletConnectionData(conn, sortedCowlCons[index / 2], insertDir, inletInsertPos, inletDist: 5, dim1, dim2, inletDistance);
                            inletConnections.Add(conn);
                            index++;
                        }
                    }

                    //flow data
                    double dp = 0.00001;//any value marginally above 0
                    double flow = 5000.0;
                    DpCurve dpCurve = qpdManager.GetDpCurveAttribute();
                    if (dpCurve != null && dpCurve.FlowRef > 0.0f && dpCurve.DpRef > 0.0f)
                    {
                        flow = dpCurve.FlowRef;
                        dp = dpCurve.DpRef;
                    }

                    //Get attenuation from components dat
                    List<double> frequencyBands = qpdManager.GetAttenuationAttribute();
                    bool calculateSoundAttenuation = frequencyBands != null && magiCom.BelviLixSupportsSoundAttenuationCalc();
                    if (calculateSoundAttenuation)
                    {
                        //Add Device attenuation values to projects components.dat and create link from Stub to product
                        if (magiCom.AddDeviceToBelviLixProject(roofInlet.QpdMemoryStream, "dOtherComponentType", roofCowl.InletUserCode.Substring(0, Math.Min(10, roofCowl.InletUserCode.Length)), roofInlet.ID, roofInlet.Variant.ID) != 0)
                        {
                            return false;
                        }
                    }
                    
                    int exhaustProjectSystemId;
                    int outdoorProjectSystemId;

                    // Both IDs must parse as integers. The exception thrown here is caught below
                    // and turned into a false return.
                    if (!int.TryParse(roofCowl.ExhaustSystemID, out exhaustProjectSystemId) || !int.TryParse(roofCowl.OutdoorSystemID, out outdoorProjectSystemId))
                    {
                        throw new System.Exception();
                    }

                    //Create stubs
                    Dictionary<short, string> connectionsIdMap = new Dictionary<short, string>();
                    List<string> inletStubUuids = new List<string>();
                    for (int i = 0; i < inletConnections.Count; i += 2)
                    {
                        BelviLixConnectionStub conn1 = inletConnections[i];
                        BelviLixConnectionStub conn2 = inletConnections[i + 1];

                        // Stays 0 for a pair whose first connection is neither exhaust nor
                        // outdoor.
                        int projectSystemId = 0;

                        if(conn1.SysType == MagiDefines.EWA_SystemType.Exhaust)
                        {
                            projectSystemId = exhaustProjectSystemId;
                        } else if(conn1.SysType == MagiDefines.EWA_SystemType.Outdoor)
                        {
                            projectSystemId = outdoorProjectSystemId;
                        }

                        string uuid = magiCom.CreateConnectionStub("Component", inletUUid, new List<IBelviLixConnectionStub> { conn1, conn2 },
                             Convert.ToInt32(projectSystemId), (int)conn1.SysType,
                              string.Empty, 0.0, 0.0, flow, dp, 0.0, frequenciesIn1_8Oct: null, frequencyBands);
                        inletStubUuids.Add(uuid);
                        connectionsIdMap.Add(conn1.Id, uuid);

                    }

                    if (calculateSoundAttenuation)
                    {
                        foreach (string stub in inletStubUuids)
                        {
                            magiCom.LinkStubToProduct(stub, roofInlet.ID, roofInletVariant.ID, "AXW");
                        }
                    }

                    //Create inlet duct connections
                    if (inletConnections.Count / 2 == inletStubUuids.Count)
                    {
                        MagiProjDuctSerie series = null;
                        List<string> roofDuctHandles = new List<string>();

                        // These indexes refer to the unsorted cowlConnData list, including any
                        // appended extra connection, not to sortedCowlCons.
                        int exhaustConnIndex = roofCowl.ExhaustDeviceIndex;
                        int outdoorConnIndex = roofCowl.OutdoorDeviceIndex;

                        //inlet duct connection
                        if (GetSuitableDuctSeries(cowlConnData[exhaustConnIndex].ShapeId, (cowlConnData[exhaustConnIndex].ShapeId == 0) ? cowlConnData[exhaustConnIndex].Diameter : cowlConnData[exhaustConnIndex].Width, cowlConnData[exhaustConnIndex].Height, ref series))
                        {
                            BelviLixConnectionStub roofDuctConn = GetClosestRoofDuctConnection(cowlConnData[exhaustConnIndex].Position, inletConnections);
                            // Unlike CreateRoofInlet, the duct size comes from the cowl
                            // connection, not from the inlet connection. If no inlet connection is
                            // found or its Id is not a map key, the exception is caught and the
                            // method returns false.
                            string roofDuct = magiCom.CreateDuct(cowlHandle, cowlConnData[exhaustConnIndex].Position, connectionsIdMap[roofDuctConn.Id], roofDuctConn.Position, roofCowl.ExhaustSystemID,
                                -1, cowlConnData[exhaustConnIndex].Direction, cowlConnData[exhaustConnIndex].Normal, series.ID, cowlConnData[exhaustConnIndex].ShapeId == 0, cowlConnData[exhaustConnIndex].ShapeId == 0 ? cowlConnData[exhaustConnIndex].Diameter : cowlConnData[exhaustConnIndex].Width, cowlConnData[exhaustConnIndex].ShapeId == 0 ? 0 : cowlConnData[exhaustConnIndex].Height, 0.0);

                            if (!string.IsNullOrEmpty(roofDuct))
                            {
                                roofDuctHandles.Add(roofDuct);
                            }
                        }

                        //outdoor duct connection
                        if (GetSuitableDuctSeries(cowlConnData[outdoorConnIndex].ShapeId, (cowlConnData[outdoorConnIndex].ShapeId == 0) ? cowlConnData[outdoorConnIndex].Diameter : cowlConnData[outdoorConnIndex].Width, cowlConnData[outdoorConnIndex].Height, ref series))
                        {
                            // The outdoor duct starts at the outdoor connection's position and
                            // direction, with the size taken from that same connection.
                            BelviLixConnectionStub roofDuctConn = GetClosestRoofDuctConnection(cowlConnData[outdoorConnIndex].Position, inletConnections);
                            // The outdoor duct starts from the extra connection handle, not from
                            // the cowl. When no extra handle was given, it starts from the cowl.
                            string roofDuct = magiCom.CreateDuct(string.IsNullOrEmpty(extraConnectionHandle) ? cowlHandle : extraConnectionHandle, cowlConnData[outdoorConnIndex].Position, connectionsIdMap[roofDuctConn.Id], roofDuctConn.Position, roofCowl.OutdoorSystemID,
                                -1, cowlConnData[outdoorConnIndex].Direction, cowlConnData[outdoorConnIndex].Normal, series.ID, cowlConnData[outdoorConnIndex].ShapeId == 0, cowlConnData[outdoorConnIndex].ShapeId == 0 ? cowlConnData[outdoorConnIndex].Diameter : cowlConnData[outdoorConnIndex].Width, cowlConnData[outdoorConnIndex].ShapeId == 0 ? 0 : cowlConnData[outdoorConnIndex].Height, 0.0);

                            if (!string.IsNullOrEmpty(roofDuct))
                            {
                                roofDuctHandles.Add(roofDuct);
                            }
                        }

                        // At most two ducts are made, so success requires exactly two entries in
                        // cowlConnData, counting the extra connection, and both ducts to be
                        // created.
                        if (cowlConnData.Count == roofDuctHandles.Count)
                        {
                            foreach (var handle in inletStubUuids)
                            {
                                handles.Add(handle);
                            }
                            foreach (var handle in roofDuctHandles)
                            {
                                handles.Add(handle);
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            // Reached when the stub count or the duct count does not match.
            return false;
        }

        /// <summary>
        /// Ready-to-insert models are placed with their X axis along the drawing X, so X then Y
        /// matches the cowl order. Other models are inserted pointing down, so their connections
        /// are ordered by Y then Z.
        /// </summary>
        private IEnumerable<BelviLixConnectionStub> SortInletModelCons(List<BelviLixConnectionStub> inletModelConnections, bool modelReadyToInsert)
        {
            //sort model connections with coordinates in a specific order based on installation positioning
            if (modelReadyToInsert)
            {
                return inletModelConnections.OrderBy(c => c.Position.X).ThenBy(c => c.Position.Y).ToList();
            }
            else
            {
                return inletModelConnections.OrderBy(c => c.Position.Y).ThenBy(c => c.Position.Z).ToList();
            }
        }

        /// <summary>
        /// Returns the connection with the smallest straight-line distance to the cowl position; on
        /// ties the earlier one is kept. Returns null for a null or empty list, or when a distance
        /// calculation throws.
        /// </summary>
        private BelviLixConnectionStub GetClosestRoofDuctConnection(Point3D cowlConnPosition, List<BelviLixConnectionStub> roofDuctConnections)
        {
            BelviLixConnectionStub retClosestConn = null;
            try
            {
                if (roofDuctConnections != null)
                {
                    double currDist = 0.0;

                    foreach (BelviLixConnectionStub roofDuctConn in roofDuctConnections)
                    {
                        double dist = ACADUtils.CalculateDistance(cowlConnPosition, roofDuctConn.Position);
                        // A zero currDist marks that nothing has been chosen yet, so the first
                        // connection is always taken.
                        if (currDist == 0.0 || dist < currDist)
                        {
                            currDist = dist;
                            retClosestConn = roofDuctConn;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return retClosestConn;
        }

        /// <summary>
        /// The axes are passed through the UCS transform, and the position is derived by lowering
        /// the cowl's Z by the offset in millimetres.
        /// </summary>
        private void GetInletInstallationInfo(RoofInlet inlet, Point3D cowlPosition, Point3D cowlConnPosition, int inletDistMm,
            out Point3D position, out Vector3D direction, out Vector3D normal, int countConnectionsCowl = 0)
        {
            if (inlet.IsModelReadyToInsert())
            {
                direction = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                normal = ACADUtils.TransformByUCS(new Vector3D(0, 0, 1));
                // Ready-to-insert models sit directly below the cowl origin. For example, a cowl
                // at Z 3000 with offset 2 gives Z 2998.
                position = new Point3D(cowlPosition.X, cowlPosition.Y, cowlPosition.Z - inletDistMm);
            }
            else
            {
                // Other models point straight down, and their Z is taken from the cowl connection
                // rather than from the cowl origin.
                direction = ACADUtils.TransformByUCS(new Vector3D(0, 0, -1));

                // normal default vector
                switch (countConnectionsCowl)
                {
                    case 1:
                        normal = ACADUtils.TransformByUCS(new Vector3D(0, 1, 0));
                        break;
                    // Only a cowl with exactly two connections turns the normal to X; one
                    // connection or any other count, including the default 0, uses Y.
                    case 2:
                        normal = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                        break;
                    default:
                        normal = ACADUtils.TransformByUCS(new Vector3D(0, 1, 0));
                        break;
                }

                // X and Y still come from the cowl origin. For example, a connection at Z 3200
                // with offset 5 gives Z 3195.
                position = new Point3D(cowlPosition.X, cowlPosition.Y, cowlConnPosition.Z - inletDistMm);
            }
        }

        /// <summary>
        /// Returns false after showing a message when no series matches or a missing size cannot be
        /// added. On success, series holds the match and the requested size has been added to it if
        /// it was absent.
        /// </summary>
        private bool GetSuitableDuctSeries(int shapeId, double widthOrDiameter, double height, ref MagiProjDuctSerie series)
        {
            string displayMessage = string.Empty;
            bool isDuctSizeMissing = false;

            series = ventilationService.GetFirsMatchingDuctSeries(ref displayMessage, ref isDuctSizeMissing, shapeId, widthOrDiameter, height);
            if (series == null)
            {
                MessageBox.Show(displayMessage, CustomerSpecificData.GetApplicationNameVersion());
                return false;
            }
            else if (isDuctSizeMissing)
            {
                // Shape 1 is written as width x height, so 400 and 200 become "400x200"; any other
                // shape writes only the first value, so 250 becomes "250".
                var ductSize = (shapeId == 1) ? string.Format("{0}x{1}", widthOrDiameter, height) : string.Format("{0}", widthOrDiameter);
                // A negative result means the size was not added.
                if (magiCom.AddDuctSizeToDuctSerie(series.ID, ductSize, "1", "0", "15") < 0)
                {
                    MessageBox.Show("Failed to add required duct size to series.", CustomerSpecificData.GetApplicationNameVersion());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rotates the model connection into the inlet's orientation, places it, then sizes it.
        /// Upward connections copy the cowl connection's shape and size; the rest use the product
        /// dimension data, where the shape argument receives the int that the callers read as
        /// inletDistance.
        /// </summary>
        private void UpdateInletConnectionData(BelviLixConnectionStub conn,
            PartConnectionData cowlConnData, Vector3D inletDirDrw, Point3D inletPos, int inletDist, double dim1, double dim2, int shapeId)
        {
            // The angle between drawing X and the inlet's insertion direction is the rotation
            // about Y applied both to the direction here and to the position in
            // CalculateInletConnPosition.
            double angle = ACADUtils.GetAngle(new Vector3D(1, 0, 0), inletDirDrw);
            conn.Direction = ACADUtils.RotateVector(conn.Direction, angle, new Vector3D(0, 1, 0));
            // round values to avoid small decimal values
            conn.Direction = new Vector3D(Math.Round(conn.Direction.X, 0), Math.Round(conn.Direction.Y, 0), Math.Round(conn.Direction.Z, 0));
            if (conn.Direction.Z == 1.0)
            {
                conn.Normal = ACADUtils.TransformByUCS(new Vector3D(-1, 0, 0));
            }
            else
            {
                conn.Normal = ACADUtils.TransformByUCS(new Vector3D(0, 1, 0));
            }
            CalculateInletConnPosition(conn, inletDist, cowlConnData.Position, inletPos, angle);

            if (conn.IsUpwardDirection())
            {
                conn.ShapeID = cowlConnData.ShapeId;
                conn.Diameter = cowlConnData.Diameter;
                conn.Height = cowlConnData.Height;
                conn.Width = cowlConnData.Width;
            }
            else
            {
                conn.ShapeID = shapeId;
                // A positive dim2 means a rectangular size, with dim1 as width and dim2 as height;
                // otherwise dim1 is the diameter and width and height are left as they were.
                if (dim2 > 0)
                {
                    conn.Height = dim2;
                    conn.Width = dim1;
                }
                else
                {
                    conn.Diameter = dim1;
                }
            }
        }

        /// <summary>
        /// Uses the same angle and axis as the direction rotation so that position and direction
        /// stay consistent. Upward connections are placed at the cowl connection; the others keep
        /// their rotated X and Y.
        /// </summary>
        private void CalculateInletConnPosition(BelviLixConnectionStub conn, int inletDistance, Point3D cowlConnPos, Point3D inletPos, double angle)
        {
            //rotate inlet connection position data
            Vector3D rotatedPosition = ACADUtils.RotateVector(new Vector3D(conn.Position.X, conn.Position.Y, conn.Position.Z), angle, new Vector3D(0, 1, 0));
            conn.Position = new Point3D(rotatedPosition.X, rotatedPosition.Y, rotatedPosition.Z);

            //convert inlet connection position to UCS
            conn.Position = ACADUtils.TransformByUCSNoInverse(conn.Position);

            //update inlet connection position
            if (conn.IsUpwardDirection())
            {
                // The translation moves the point to the cowl connection's X and Y, and to its Z
                // minus the offset. For example, a cowl connection at Z 5000 with offset 2 puts
                // the connection at Z 4998.
                Vector3D translation = new Vector3D(cowlConnPos.X - conn.Position.X, cowlConnPos.Y - conn.Position.Y, cowlConnPos.Z - inletDistance - conn.Position.Z);
                conn.Position = ACADUtils.MovePointByVector(conn.Position, translation);
            }
            else
            {
                // Non-upward connections keep their model Z as an offset from the inlet's
                // insertion height.
                conn.Position = new Point3D(conn.Position.X, conn.Position.Y, inletPos.Z + conn.Position.Z);
            }
        }
    }
}

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.CAD.Ventilation;
using BelviLix.Plugins.CAD.Properties;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BelviLix.Plugins.CAD.ACAD;
using SpaceService = BelviLix.Plugins.Services.SpaceService;
using System.Windows.Media.Media3D;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace BelviLix.Plugins.CAD.Spaces
{
    public class SpaceCADService : SpaceService
    {
        MagiComUtils magiCom;
        VentilationCADService ventilationService;

        public SpaceCADService(VentilationCADService service)
        {
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
            ventilationService = service;
        }

        public override SpaceProject SpaceSelection(string prompt, bool singleOnly = false, RoomSelectionType selType = RoomSelectionType.Undefined, double roomHeight = 0d, SupportedRoomShapes allowedRoomShapes = SupportedRoomShapes.All, bool showErrorMessageForDisallowedShapes = false)
        {
            SpaceProject spaceProject = new SpaceProject();
            try
            {
                // Keeps asking for rooms until the user picks None. Every room goes into the same
                // SpaceProject, and a cancel or a failed room discards all rooms collected so far
                // by returning null.
                while (selType != RoomSelectionType.None)
                {
                    switch (selType)
                    {
                        case RoomSelectionType.Rectangular:
                        {
                            Polyline outEntity = null;
                            List<Point3D> rectPoints = JigglerUtils.StartRectangularJig(Resources.FirstCornerSelectText, Resources.SecondCornerSelectText, retry: true, out outEntity);
                            List<Entity> list = new List<Entity>();
                            list.Add(outEntity);

                            if (!AddSpaceObject(rectPoints, list, ref spaceProject, roomHeight))
                                return null;

                            break;
                        }
                        case RoomSelectionType.Polygon:
                        {
                            PolygonDraw pDraw = new PolygonDraw();
                            List<Point3D> pPoints = pDraw.StartPolygonDraw(Resources.RoomBorderSelectionText);
                            // The check returns true for a valid, non-self-crossing outline, so
                            // false here means the polygon crosses itself. The drawn lines are
                            // removed before returning so they are not left in the drawing.
                            bool intersects = ValidatePolygonForIntersections(pDraw.LineEntities);

                            if (!intersects)
                            {
                                MessageBox.Show(Resources.InvalidRoomShapeText, CustomerSpecificData.ApplicationName);
                                ACADUtils.DeleteEntities(pDraw.LineEntities);
                                return null;
                            }

                            if (!AddSpaceObject(pPoints, pDraw.LineEntities, ref spaceProject, roomHeight))
                                return null;

                            break;
                        }
                        case RoomSelectionType.Undefined:
                            return null;
                    }

                    // In single mode the loop ends after one room; otherwise the user chooses the
                    // next selection type, and roomHeight may be changed by reference for the next
                    // room.
                    if (singleOnly)
                        selType = RoomSelectionType.None;
                    else
                    {
                        bool allowSelectingUnsupportedRoomTypes = allowedRoomShapes != SupportedRoomShapes.RectAndPolygon;
                        selType = VentilationApplication.RoomTypeSelection(ref roomHeight, allowSelectingUnsupportedRoomTypes, false, false);
                    }

                    if (selType == RoomSelectionType.Cancel)
                        return null;
                }

                return spaceProject;   
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CustomerSpecificData.ApplicationName);
                return null;
            }
           
        }

        /// <summary>
        /// Registers the product in the BelviLix project, creates the drawing part, then stores the
        /// product XML, optional extra properties, pressure drop and symbol on the new handle. The
        /// result is always an empty string, even on success.
        /// </summary>
        public override string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService)
        {
            var ed = CoreApplication.DocumentManager.MdiActiveDocument.Editor;
            var vService = ventilationService as VentilationCADService;
            if (vService != null)
            {
                QPDManager.CreateTempDatabase(ref airDevice);
                
                // -1070 is the return code for a full product list; the temporary QPD database is
                // not deleted on this path.
                if (magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId) == -1070)
                {
                    MessageBox.Show("Failed to add the product. BelviLix project product list is full.", CustomerSpecificData.ApplicationName);
                    return string.Empty;
                }

                string xRecord = string.Empty;
                string handle = string.Empty;
                if (airDevice is ClimateBeam)
                {
                    var cbInst = (ClimateBeamInstance)productInstance;
                    handle = magiCom.CreateClimateBeam(airDevice.Class, 
              productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId, 
              productInstance.SystemId, productInstance.Position, 
              new Vector3D(productInstance.Direction.X, productInstance.Direction.Y, productInstance.Direction.Z), 
              new Vector3D(productInstance.Normal.X, productInstance.Normal.Y, productInstance.Normal.Z), 
              cbInst.AirFlow, 
              cbInst.CoolingSystem != null ? cbInst.CoolingSystem.ID : "-1", 
              cbInst.CoolingPower, 
              cbInst.HeatingSystem != null ? cbInst.HeatingSystem?.ID : "-1", 
              cbInst.HeatingPower);
                    xRecord = XmlSerializeUtils.SerializeObject((ClimateBeam)airDevice);
                }
                else if (airDevice is FlowDamper || airDevice is FireDamper)
                {
                    // Dampers are placed through an editor command that returns no handle, so the
                    // last object ID is recorded first and the handle of the inserted part is
                    // found afterwards from that ID.
                    var lastAdded = ACADUtils.GetLastObjectId();
                    var airDevInstance = (AirDeviceInstance)productInstance;
                    if (airDevice is FlowDamper)
                    {
                        xRecord = XmlSerializeUtils.SerializeObject((FlowDamper)airDevice);
                        ed.Command("FLOWDAMPERX", airDevice.ID, airDevInstance.UserCode);
                    }
                    else
                    {
                        xRecord = XmlSerializeUtils.SerializeObject((FireDamper)airDevice);
                        ed.Command("FIREDAMPERX", airDevice.ID, airDevInstance.UserCode);
                    }

                    handle = vService.GetHandleOfInsertedProduct(lastAdded, airDevice, airDevInstance.UserCode);
                }
                else
                {
                    var airDevInstance = (AirDeviceInstance)productInstance;
                    handle = magiCom.CreateAirTerminalDevice(airDevice.Class, productInstance.UserCode,
              airDevInstance.FamilyId, airDevInstance.VariantId,
              MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class), productInstance.SystemId, productInstance.Position, 
              new Vector3D(airDevInstance.Direction.X, airDevInstance.Direction.Y, airDevInstance.Direction.Z), 
              new Vector3D(airDevInstance.Normal.X, airDevInstance.Normal.Y, airDevInstance.Normal.Z), 
              ((AirDeviceInstance)productInstance).AirFlow, 0, 0);
                    xRecord = XmlSerializeUtils.SerializeObject(airDevice);
                }

                if (!string.IsNullOrEmpty(handle))
                {
                    CustomerData csdata = CustomerSpecificData;
                    XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, csdata.XRecordVariableName, xRecord);

                    // The pressure drop is stored only when additional properties exist, and the
                    // cast to AirDeviceInstance assumes a non-null instance of that type.
                    if (productInstance.AdditionalProperties != null && productInstance.AdditionalProperties.Count > 0)
                    {
                        string additionProps = XmlSerializeUtils.SerializeObject(productInstance.AdditionalProperties);
                        string variableName = CustomerData.CustomerSpecificData.XRecordVariableName + "_additionalProps";
                        XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, variableName, additionProps);

                        // Also add pressure drop
                        string variableNamePDrop = CustomerData.CustomerSpecificData.XRecordVariableName + "_pdrop";
                        XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, variableNamePDrop, ((AirDeviceInstance)productInstance).PressureDrop.ToString());
                    }

                    if (!string.IsNullOrEmpty(airDevice.SymbolId))
                    {
                        this.ventilationService.Set2DSymbolForProduct(airDevice, handle);
                    }

                    var airDevInst = productInstance as AirDeviceInstance;
                    // Locking writes the chosen pressure drop as the part's set value so that it
                    // is used instead of a calculated one.
                    if (airDevInst != null && airDevInst.LockDp)
                    {
                        magiCom.SetPartAttribute(handle, "/internal/part/locked/dp", 1d);
                        magiCom.SetPartAttribute(handle, "/part/dp_set/pa", airDevInst.PressureDrop);
                    }
                }

                QPDManager.DeleteTempDatabase(airDevice.QpdTempFileName);
            }
            return string.Empty;
        }

        /// <summary>
        /// Keeps the original drawing handle and rewrites the part's attributes and xrecords in
        /// place. A pressure drop that is not locked is reset to 0.
        /// </summary>
        public override string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService, Space space)
        {
            string xRecord = string.Empty;
            newInst.Id = origInst.Id;

            var clInst = newInst as ClimateBeamInstance;
            if (clInst != null)
            {
                xRecord = XmlSerializeUtils.SerializeObject((ClimateBeam)newDevice);

                var relatedPipePackages = magiCom.GetPackagePartList(newInst.Id);
                // Cooling-beam flows and powers live on the related pipe packages. The
                // heating/cooling choice follows the Temp1/Temp2 rule used in
                // CreateProductInstance; other systems receive the air flow.
                foreach (var id in relatedPipePackages)
                {
                    var systemId = magiCom.GetPartAttribute<string>(id, "/part/system/id");
                    var systems = CADSystemsService.GetVentilationSystems();
                    systems.AddRange(CADSystemsService.GetPipingHeatingAndCoolingSystems());
                    var matchingSystem = systems.Find(sys => sys.ID.Equals(systemId));
                    // Find returns null when the package's system ID is not in either system list,
                    // and this dereference then throws.
                    if (matchingSystem.SystemTypeID == MagiDefines.EWA_SystemType.SS_COOLINGBEAM_DC)
                    {
                        if (matchingSystem?.Temp1 > matchingSystem?.Temp2)
                            magiCom.SetPartAttribute(id, "/part/p_heating/w", clInst.HeatingPower);
                        else if (matchingSystem?.Temp1 < matchingSystem?.Temp2)
                            magiCom.SetPartAttribute(id, "/part/p_heating/w", clInst.CoolingPower);
                    }
                    else
                        magiCom.SetPartAttribute(id, "/part/qv_set/ls", newInst.AirFlow);
                }
            }
            else
            {
                magiCom.SetPartAttribute(newInst.Id, "/part/qv_set/ls", newInst.AirFlow);
                xRecord = XmlSerializeUtils.SerializeObject(newDevice);
            }

            CustomerData csdata = CustomerSpecificData;
            XDataUtils.SetXrecord(newInst.Id, csdata.XRecordApplicationName, csdata.XRecordVariableName, xRecord);

            if (newInst.AdditionalProperties != null && newInst.AdditionalProperties.Count > 0)
            {
                string additionProps = XmlSerializeUtils.SerializeObject(newInst.AdditionalProperties);
                string variableName = CustomerData.CustomerSpecificData.XRecordVariableName + "_additionalProps";
                XDataUtils.SetXrecord(newInst.Id, csdata.XRecordApplicationName, variableName, additionProps);
            }
            if (newInst.LockDp)
            {
                magiCom.SetPartAttribute(newInst.Id, "/internal/part/locked/dp", 1d);
                magiCom.SetPartAttribute(newInst.Id, "/part/dp_set/pa", newInst.PressureDrop);
            }
            else
            {
                magiCom.SetPartAttribute(newInst.Id, "/internal/part/locked/dp", 0d);
                magiCom.SetPartAttribute(newInst.Id, "/part/dp_set/pa", 0d);
            }

            return string.Empty;
        }

        /// <summary>
        /// The symbol data is copied before the delete because it is read from the original
        /// object's xrecord. If the delete fails, nothing is placed.
        /// </summary>
        public override string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService)
        {
            CopySymbolData(origInstance, newDevice);
            if (DeleteDevice(space, origInstance))
            {
                return PlaceAirDevice(space, newDevice, newInstance, ventilationService);
            }
            return string.Empty;
        }

        public override bool DeleteDevice(Space space, ProductInstance productInstance)
        {
            // A cooling beam's pipe packages are deleted first; if one fails, the beam itself is
            // kept and false is returned.
            if (productInstance is ClimateBeamInstance)
            {
                var relatedPipePackages = magiCom.GetPackagePartList(productInstance.Id);
                foreach (var pipePackagehandle in relatedPipePackages)
                {
                    if (!ACADUtils.DeleteObject(pipePackagehandle))
                        return false;
                }
            }

            return ACADUtils.DeleteObject(productInstance.Id);
        }

        public override bool ShowInsertProductsView(SpaceProject customerSpaceProject, object viewConfig = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null)
        {
           
            // The view opens only when BelviLix is loaded; the number is passed to
            // IsBelviLixLoaded as-is. Only the first space's instances are checked.
            if (magiCom.IsBelviLixLoaded(20130400))
            {
                InsertProductsViewConfig insertConfig = (InsertProductsViewConfig)viewConfig;
                List<ProductInstance> prodToDisplay = customerSpaceProject.SpaceList[0].ProductInstances;

                // When deleted products are hidden and every instance is a delete, no dialog is
                // shown: all instances are marked executable and true is returned.
                if (insertConfig != null && insertConfig.ShowProductsToDelete == false)
                {
                    if (!prodToDisplay.Exists(prod => prod.Operation != ProductInstance.OperationType.Delete))
                    {
                        prodToDisplay.ForEach(prod => prod.CanExecuteOperation = true);
                        return true;
                    }
                }

                bool? result = false;

                if (CustomerSpecificData.UseNewInsertProductsView)
                {
                    var model = new InsertProductsViewModelNew(customerSpaceProject, CADSystemsService.GetVentilationSystems(), CADSystemsService.GetPipingHeatingAndCoolingSystems(), insertConfig, selectedSystems, settings, true)
                    {
                        IsAutoCad = true
                    };                            
                        
                    var insertProductsView = new InsertProductsViewNew(model);
                    result = insertProductsView.ShowDialog();
                }
                else
                {
                    var model = new InsertProductsViewModel(customerSpaceProject, CADSystemsService.GetVentilationSystems(), CADSystemsService.GetPipingHeatingAndCoolingSystems(), insertConfig, selectedSystems, settings, true)
                    {
                        IsAutoCad = true
                    };

                    var insertProductsView = new InsertProductsView(model);
                    result = insertProductsView.ShowDialog();
                }
                // A closed or cancelled dialog gives null or false, and both are treated as false.
                return result.GetValueOrDefault();
                               
            }
            return false;

        }

        private void CopySymbolData(ProductInstance origInst, AirDevice targetDevice)
        {
            string productXrecData = XDataUtils.GetXrecord(origInst.Id, CustomerSpecificData.XRecordApplicationName, CustomerSpecificData.XRecordVariableName);
            if (!string.IsNullOrEmpty(productXrecData))
            {
                AirDevice device = XmlSerializeUtils.DeserializeToProduct(productXrecData);
                if (device != null)
                {
                    targetDevice.SymbolId = device.SymbolId;
                    targetDevice.SymbolModelData = device.SymbolModelData;
                    targetDevice.SymbolSize = device.SymbolSize;
                    targetDevice.SymbolSeriesId = device.SymbolSeriesId;
                }
            }
        }

        /// <summary>
        /// Copies the user code of a product already in the BelviLix project to every space
        /// instance with that family ID.
        /// </summary>
        private void CheckIfProductsAlreadyAddedToMcProject(SpaceProject project)
        {
            foreach (AirDevice device in project.AirDevices)
            {
                string userCode = magiCom.FindProductInBelviLixProject(device.Class, device.ID);
                // If product is found in BelviLix project
                if (!string.IsNullOrEmpty(userCode))
                {
                    // Find all space product instances with this family id. 
                    // It is almost certain that only one product instace is found,
                    // but to be safe I used list also here...
                    foreach (var space in project.SpaceList)
                    {
                        var insts = space.ProductInstances.FindAll(prod => prod.FamilyId == device.ID);
                        if (insts.Count > 0)
                        {
                            insts.ForEach(inst => inst.UserCode = userCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a room and its devices to the project, then deletes the temporary outline entities.
        /// The space is appended before fetching because FetchProductsWithinArea addresses it by
        /// index (Count - 1) and reads its Height.
        /// </summary>
        private bool AddSpaceObject(List<Point3D> polygonPoints, List<Entity> entities, ref SpaceProject project, double roomHeight)
        {
            // Null or empty points, for example from a cancelled jig, return false, which makes
            // SpaceSelection return null.
            if (polygonPoints != null && polygonPoints.Count > 0)
            {
                var space = CreateSpaceObject(polygonPoints, roomHeight);
                project.SpaceList.Add(space);
                bool fetchSuccess = FetchProductsWithinArea(polygonPoints, ref project, project.SpaceList.Count - 1);
                if (fetchSuccess)
                {
                    // Delete DB resectangle so that it is not saved to file.
                    if (ACADUtils.DeleteEntities(entities))
                        return true;
                    else
                        throw new Exception("Failed to delete the area selection entities.");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when no two segments cross except at a shared endpoint; returns false as
        /// soon as a crossing inside a segment is found. Segments are compared in both orders, so
        /// each pair is checked twice.
        /// </summary>
        private bool ValidatePolygonForIntersections(List<Entity> entities)
        {
            Point3dCollection intersectionPoints = new Point3dCollection();
            for (int i = 0; i < entities.Count; i++)
            {
                // The cast assumes every entity drawn by the polygon tool is a Line; any other
                // entity type throws InvalidCastException, which SpaceSelection turns into a
                // message box.
                Line subjectLine = (Line)entities[i];
                for (int j = 0; j < entities.Count; j++)
                {
                    if (i != j)
                    {
                        // IntersectWith appends to the collection, so it must be empty before each
                        // pair; it is cleared only after a pair produced points, which keeps it
                        // empty for the next pair.
                        subjectLine.IntersectWith(entities[j], Intersect.ExtendNone, intersectionPoints, IntPtr.Zero, IntPtr.Zero);
                        if (intersectionPoints.Count > 0)
                        {
                            foreach (Point3d intersection in intersectionPoints)
                            {
                                // Adjacent polygon edges always meet at their shared vertex, so
                                // touching at either endpoint of the subject line is allowed and
                                // only a crossing elsewhere rejects the shape.
                                if (!subjectLine.StartPoint.IsEqualTo(intersection, Tolerance.Global) && !subjectLine.EndPoint.IsEqualTo(intersection, Tolerance.Global))
                                {
                                        return false;
                                }
                            }
                            intersectionPoints.Clear();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Closes the outline by joining the last point back to the first, so n points give n line
        /// curves; a single point gives one zero-length curve.
        /// </summary>
        private Models.Spaces.Space CreateSpaceObject(List<Point3D> areaPoints, double heightLevel)
        {
            var space = new Models.Spaces.Space();
            space.Height = heightLevel;
            space.Name = "Room";

            for (int i = 0; i < areaPoints.Count; i++)
            {
                if (i == areaPoints.Count - 1)
                {
                    SpaceCurve curve = new SpaceCurve();
                    curve.StartPoint = areaPoints[i];
                    curve.EndPoint = areaPoints[0];
                    curve.Type = "Line";
                    space.Curves.Add(curve);
                }
                else
                {
                    SpaceCurve curve = new SpaceCurve();
                    curve.StartPoint = areaPoints[i];
                    curve.EndPoint = areaPoints[i + 1];
                    curve.Type = "Line";
                    space.Curves.Add(curve);
                }

            }

            return space;
        }

        /// <summary>
        /// Collects devices and pipe components inside the outline, drops sub-parts of packages,
        /// and builds one instance per remaining handle for the space at activeSpaceIndex. Each
        /// AirDevice is added to project.AirDevices only once, keyed by ID.
        /// </summary>
        private bool FetchProductsWithinArea(List<Point3D> points, ref SpaceProject project, int activeSpaceIndex)
        {
            if (points != null && points.Count > 0)
            {
                AcadHandlesList airProducts = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayDevice", " CP "));
                AcadHandlesList pipeSystemProducts = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayComponent", " CP "));

                airProducts.Add(pipeSystemProducts);
                List<string> productHandles = new List<string>();
                productHandles.AddRange(airProducts);

                // The selection also returns inner parts of the product somehow, so they need to be sorted out.
                productHandles = FilterOutSubPartHandles(productHandles);

                var csdata = CustomerSpecificData;

                foreach (var handle in productHandles)
                {
                    var posZ = magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs").Z;
                    // Only accept products that are inside the space.
                    if (posZ <= project.SpaceList[activeSpaceIndex].Height)
                    {
                        string xRecord = XDataUtils.GetXrecord(handle, csdata.XRecordApplicationName, csdata.XRecordVariableName);
                        if (!string.IsNullOrEmpty(xRecord))
                        {
                            var airDevice = XmlSerializeUtils.DeserializeToProduct(xRecord);
                            // The first deserialized device with a given ID becomes the shared
                            // project entry; later handles with the same ID only add their variant
                            // to that entry.
                            var existingAirDevice = project.AirDevices.Find(a => a.ID == airDevice.ID);
                            // Add product to project if not previously added
                            if (existingAirDevice == null)
                            {
                                existingAirDevice = airDevice;
                                project.AirDevices.Add(airDevice);
                            }
                            var variant = ventilationService.GetActiveVariant(ref airDevice, handle);
                            var productInst = CreateProductInstance(handle, airDevice, variant);
                            if (productInst != null)
                            {
                                project.SpaceList[activeSpaceIndex].ProductInstances.Add(productInst);
                            }
                            // VariantExistsInList may rewrite productInst.VariantId by matching
                            // product codes, so the variant searched for next can differ from the
                            // one the instance was created with.
                            if (!VariantExistsInList(existingAirDevice, productInst, handle, true))
                            {
                                existingAirDevice.Variants.Add(airDevice.Variants.FirstOrDefault(v => v.ID == productInst.VariantId));
                            }
                        }
                        else
                        {
                            if (csdata.SupportMcDatabaseProducts)
                            {
                                HandleMcDatabaseProduct(handle, ref project, activeSpaceIndex);
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the device already has the instance's variant ID. With
        /// compareProductCodes it falls back to matching the part's product code against each
        /// variant's codes, and on a match it updates instance.VariantId as a side effect.
        /// </summary>
        private bool VariantExistsInList(AirDevice device, AirDeviceInstance instance, string handle, bool compareProductCodes = false)
        {
            var correspondingVariant = device.Variants.Find(v => v?.ID == instance.VariantId);
            if (correspondingVariant == null)
            {
                if (!compareProductCodes)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }

            var productCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode");
            foreach (var variant in device.Variants)
            {
                if (variant.ProductCodes.Find(code => code.Value == productCode) != null)
                {
                    instance.VariantId = variant.ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an instance for a part with no stored product XML, using the device that
        /// ventilationService.HandleMcDatabaseProduct returns. Only its first variant is used, so
        /// that device must have at least one variant.
        /// </summary>
        private void HandleMcDatabaseProduct(string handle, ref SpaceProject project, int activeSpaceIndex)
        {
            var resultantAirDevice = ventilationService.HandleMcDatabaseProduct(handle, false);
            if (resultantAirDevice != null)
            {
                ProductInstance productInst = null;
                var existingAirDevice = project.AirDevices.Find(airDevice => airDevice.ID == resultantAirDevice.ID);

                // Add product to project if not previously added
                if (existingAirDevice == null)
                {
                    project.AirDevices.Add(resultantAirDevice);
                    productInst = CreateProductInstance(handle, resultantAirDevice, resultantAirDevice.Variants[0]);
                }
                else
                {
                    var newVariant = resultantAirDevice.Variants[0];
                    if (!existingAirDevice.Variants.Exists(variant => variant.ID == newVariant.ID))
                    {
                        existingAirDevice.Variants.Add(newVariant);
                    }
                    // The instance references the newly resolved device object rather than the
                    // existing project entry; only the variant list of the existing entry is
                    // extended.
                    productInst = CreateProductInstance(handle, resultantAirDevice, newVariant);
                }
                if (productInst != null)
                {
                    project.SpaceList[activeSpaceIndex].ProductInstances.Add(productInst);
                }
            }
        }

        /// <summary>
        /// Returns null for a device class not listed below, and callers skip null. Both spellings
        /// of each class name are accepted.
        /// </summary>
        private AirDeviceInstance CreateProductInstance(string handle, AirDevice airDevice, AirDeviceVariant variant)
        {
            var activeDoc = CoreApplication.DocumentManager.MdiActiveDocument;
            AirDeviceInstance prodInst = null;

            switch (airDevice.Class)
            {
                case "dSupplyType":
                case "dExtractType":
                case "dExhaustType":
                case "dOutdoorType":
                case "dFlowDamperType":
                case "dFlowdamperType":
                case "dFireDamperType":
                case "dFiredamperType":
                case "dSilencerType":
                    prodInst = new AirDeviceInstance() { Id = handle, FamilyId = airDevice.ID, Operation = ProductInstance.OperationType.Insert, Deleted = false, VariantId = variant.ID };
                    break;
                case "CoolingBeamType":
                case "CoolingbeamType":
                    var clInst = new ClimateBeamInstance() { Id = handle, FamilyId = airDevice.ID, Operation = ProductInstance.OperationType.Insert, Deleted = false, VariantId = variant.ID };
                    try
                    {
                        clInst.CoolingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/cooling/p/w");
                        clInst.HeatingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/heating/p/w");
                    }
                    catch (Exception) { }

                    var relatedPipePackages = magiCom.GetPackagePartList(clInst.Id);
                    foreach (var id in relatedPipePackages)
                    {
                        var pipingAndCoolingSystems = CADSystemsService.GetPipingHeatingAndCoolingSystems();
                        var systemId = magiCom.GetPartAttribute<string>(id, "/part/system/id");
                        var matchingSystem = pipingAndCoolingSystems.Find(sys => sys.ID == systemId);
                        if (matchingSystem != null && matchingSystem.SystemTypeID == MagiDefines.EWA_SystemType.SS_COOLINGBEAM_DC)
                        {
                            // For a DC cooling-beam system, a supply temperature (Temp1) above the
                            // return temperature (Temp2) marks a heating circuit, and below it
                            // marks a cooling circuit. Equal temperatures assign neither.
                            if (matchingSystem?.Temp1 > matchingSystem?.Temp2)
                                clInst.HeatingSystem = matchingSystem;
                            else if (matchingSystem?.Temp1 < matchingSystem?.Temp2)
                                clInst.CoolingSystem = matchingSystem;
                        }
                    }
                    prodInst = clInst;
                    break;
            }

            if (prodInst != null)
            {
                prodInst.Position = magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                prodInst.Direction = magiCom.GetPartAttribute<Point3D>(handle, "/part/direction/wcs");
                // Rounding to 4 decimals removes floating-point noise; for example, a direction X
                // of 0.70710678 becomes 0.7071.
                prodInst.Direction = new Point3D(Math.Round(prodInst.Direction.X, 4), Math.Round(prodInst.Direction.Y, 4), Math.Round(prodInst.Direction.Z, 4));
                prodInst.Normal = magiCom.GetPartAttribute<Point3D>(handle, "/part/normal/wcs");
                prodInst.Normal = new Point3D(Math.Round(prodInst.Normal.X, 4), Math.Round(prodInst.Normal.Y, 4), Math.Round(prodInst.Normal.Z, 4));
                prodInst.UserCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
                try
                {
                    prodInst.AirFlow = magiCom.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
                    prodInst.PressureDrop = magiCom.GetPartAttribute<double>(handle, "/part/dptot_sizingflow/pa");
                }
                catch (Exception) { }

                if (prodInst.PressureDrop <= 0)
                {
                    var variableNamePDrop = CustomerSpecificData.XRecordVariableName + "_pdrop";
                    var pdropData = XDataUtils.GetXrecord(handle, CustomerSpecificData.XRecordApplicationName, variableNamePDrop);
                    if (!string.IsNullOrEmpty(pdropData))
                    {
                        prodInst.PressureDrop = Convert.ToDouble(pdropData);
                    }
                    else
                    {
                        prodInst.PressureDrop = variant.PressureDrop;
                    }
                }

                try
                {
                    var variableName = CustomerSpecificData.XRecordVariableName + "_additionalProps";
                    var additionalProps = XDataUtils.GetXrecord(handle, CustomerSpecificData.XRecordApplicationName, variableName);
                    if (!string.IsNullOrEmpty(additionalProps))
                    {
                        prodInst.AdditionalProperties = XmlSerializeUtils.DeserializeObject<List<BelviLix.Plugins.Common.KeyValueItem>>(additionalProps);
                    }

                    // It is possible that custom data does not have additional props for this product
                    if (prodInst.AdditionalProperties == null || prodInst.AdditionalProperties.Count == 0)
                    {
                        prodInst.AdditionalProperties = variant.AdditionalProperties;
                    }
                }
                catch (Exception) { }

                prodInst.SystemId = magiCom.GetPartAttribute<string>(handle, "/part/system/id");
                prodInst.UserCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
            }
            return prodInst;
        }

        /// <summary>
        /// Removes every handle that is listed as a package member of another selected handle. The
        /// selection also returns the inner parts, and keeping them would create duplicate
        /// instances. The input list is modified and returned.
        /// </summary>
        private List<string> FilterOutSubPartHandles(List<string> productHandles)
        {
            List<string> subPartHandles = new List<string>();
            foreach (string handle in productHandles)
            {
                var recievedHandles = magiCom.GetPackagePartList(handle);
                foreach (string subPartHandle in recievedHandles)
                {
                    subPartHandles.Add(subPartHandle);
                }
            }
            subPartHandles.ForEach(handle => productHandles.Remove(handle));
            return productHandles;
        }        
    }
}
